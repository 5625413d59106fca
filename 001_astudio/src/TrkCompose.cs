/*
 * Provides the note-composing tool strip of the music editor: a fixed-border form with combo boxes
 * for staff style, time signature, grid, zoom and lyric line, plus a tab strip for next-note
 * settings, note properties, decor symbols, chord building and audio samples. Callers drive it
 * through ShowHide flags, SetTrackOrLoop, UpdatePosition and Resized, while key, shortcut and MIDI
 * input arrive through VirtualPianoKey, HandleShortcut and HandleMidiEvent and end in note, rest
 * or lyric edits on the active staff form. Most editing state, such as the track or loop being
 * edited, the chosen note kind and the lyric being typed, lives in static fields shared by every
 * instance, and m_pformActive points to the one created last. Code that sets controls itself
 * raises m_fIgnoreEvents first, so the controls' change handlers do nothing, and restores it
 * afterwards. Zoom, grid, volume, selected tab and harmonizer ranges are kept in registry values
 * named by the SZ_ constants.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using IAddins;
using asUiCtrls;
using AsBase;

namespace astudio {
public partial class TrkCompose:
 IAddins.IAsEditForm
 {

    /// <summary>
    /// Public so other code can read or set the next-note volume slider; its range is reset on each
    /// show to 1 through the user value of volume 127.
    /// </summary>
    public asUiCtrls.Slider SliderVolume;
    public PictureBox PictDecor;
    public TextBox TextLyric;
    private PictureBox PictNoteKind;
    private CheckBox CheckStaccato;
    private CheckBox CheckQuintuplet;
    private CheckBox CheckSeptuplet;
    private CheckBox CheckLockScore;
    private CheckBox CheckDuplet;
    private CheckBox CheckTriplet;
    private CheckBox CheckDotted;
    private CheckBox CheckInsertMode;
    private ComboBox ComboLyricLine;
    private ComboBox ComboGrid;
    private ComboBox ComboZoom;
    private ComboBox ComboViewer;
    private ComboBox ComboStyle;
    private ComboBox ComboMinNote;
    private ComboBox ComboTimeSig;
    private Button CmdKeySig;
    private Button CmdHarmonize;
    private Button CmdTryAnother;
    private Button CmdLyricsFont;
    private Button CmdTracks;
    private Button CmdInsertRest;
    private Button CmdMicNote;
    private Button CmdInsertRests;
    private TextBox TextVol;
    private Label LabelStyle;
    private Label Label5;
    private Label Label3;
    private Label LabelKey;
    private ToolTip ToolTip1;
    private Label LabelDragPrompt;
    private Label LabelHelpDecor;
    private Button CmdSamples;
    private ListBox ListSamples;
    /// <summary>
    /// Tab strip whose page list is rebuilt by UpdateTabs, so a page's visible index can differ
    /// from its TAB_ number.
    /// </summary>
    private TabControl ts;
    private TabPage tsNextNote;
    private TabPage tsNoteProps;
    private TabPage tsDecor;
    private TabPage tsChord;
    private TabPage tsSamples;
    private IContainer components;

    // Registry value names
    public static string SZ_VLN = "VLN";
    /// <summary>
    /// SZ_VLN and this name get a voice number 0..3 appended, giving names such as VLN0 or VHN3, so
    /// each voice's low and high note is stored separately.
    /// </summary>
    public static string SZ_VHN = "VHN";
    public static string SZ_HFL = "HFL";
    /// <summary>
    /// Holds the zoom percent as stored in ComboZoom's item data, for example 150.
    /// </summary>
    public static string SZ_CompZ = "CompZ";
    /// <summary>
    /// Holds the item data of the selected grid entry: 0 for no grid, 1..6 for plain notes, 15..19
    /// for triplets.
    /// </summary>
    public static string SZ_Grid = "Grid";
    /// <summary>
    /// Holds the next-note volume on the 0..127 scale, not the user scale shown on the slider.
    /// </summary>
    public static string SZ_VolNoteDef = "VolNoteDef";
    /// <summary>
    /// Holds the full tab number (a TAB_ value), not the visible index, so it stays meaningful when
    /// Next Note or Properties is hidden.
    /// </summary>
    public static string SZ_CompTI = "CompTI";

    /// <summary>
    /// These values are negative, apart from the decor numbers 0 and up, so they can sit in the
    /// same palette table; -1 marks a cell with nothing to drag.
    /// </summary>
    public static int SpecialDecor_NONE = -1;
    public static int SpecialDecor_PrimaSecondaVolta = -2;
    public static int SpecialDecor_UpBeat = -3;

    public static int FINS_PlayNote = 1;
    public static int FINS_DisableHarmonize = 2;
    public static int FINS_BuildingChord = 4;

    /// <summary>
    /// Bits combined in m_maskTabs: when FTAB_ViewNoteProps or FTAB_TooNarrowForNoteProps is set
    /// the Properties tab is left out, and when FTAB_TooWideForNextNote is set the Next Note
    /// controls move onto the form and their tab is left out.
    /// </summary>
    public static int FTAB_Initialized = 1;
    public static int FTAB_ViewNoteProps = 2;
    public static int FTAB_TooNarrowForNoteProps = 4;
    public static int FTAB_TooWideForNextNote = 8;

    /// <summary>
    /// The decor palette is a grid of 9 columns by 4 rows of 30 by 24 pixel cells; UB_IXYDECOR is
    /// the last cell index the paint and mouse code accept.
    /// </summary>
    private static int DECOR_PICT_COLS = 9;
    private static int DECOR_PICT_ROWS = 4;
    private static int UB_IXYDECOR = 36;

    /// <summary>
    /// Full tab numbers in the order UpdateTabs adds the pages; ts_SelectedIndexChanged converts
    /// visible indices back to these before saving them.
    /// </summary>
    private static int TAB_NextNote = 0;
    private static int TAB_NoteProps = 1;
    private static int TAB_Decor = 2;
    private static int TAB_Chord = 3;
    private static int TAB_Samples = 4;

public TrkCompose()
{
    // If InitializeComponent or AfterConstructed throws, the finally block disposes the half-built
    // form before the exception leaves the constructor.
    bool fSuccess = false;try
    {
        this.InitializeComponent();
        TextVol.BorderStyle = BorderStyle.None;
        AfterConstructed();
        fSuccess = true;
    }
    finally
    {
        if(fSuccess == false)
            base.Dispose(true);
    }
} // TrkCompose constructor


/// <summary>
/// Clears the shared staff reference as well as the designer components, so a disposed form no
/// longer holds the staff form.
/// </summary>
protected override void Dispose(bool disposing)
{
    if(disposing)
    {
        m_pformTrkStaff = null;
        if(components != null)
            components.Dispose();
    }
    base.Dispose(disposing);
} // Dispose


/// <summary>
/// Creates the controls and wires their handlers; PictNoteKind, LabelDragPrompt, the rest and
/// microphone buttons and the note-modifier check boxes get no location or parent here, because
/// ShowNextNoteControlsInTab later places them on the Next Note tab or on the form.
/// </summary>
private void InitializeComponent()
{
    this.components = new Container();
    this.CheckLockScore = new CheckBox();
    this.CheckStaccato = new CheckBox();
    this.CheckDuplet = new CheckBox();
    this.CheckTriplet = new CheckBox();
    this.CheckDotted = new CheckBox();
    this.CheckInsertMode = new CheckBox();
    this.CheckQuintuplet = new CheckBox();
    this.CheckSeptuplet = new CheckBox();
    this.CmdHarmonize = new Button();
    this.CmdTryAnother = new Button();
    this.CmdLyricsFont = new Button();
    this.CmdTracks = new Button();
    this.CmdInsertRest = new Button();
    this.CmdMicNote = new Button();
    this.ComboLyricLine = new ComboBox();
    this.ComboGrid = new ComboBox();
    this.ComboZoom = new ComboBox();
    this.ComboViewer = new ComboBox();
    this.ComboStyle = new ComboBox();
    this.ComboTimeSig = new ComboBox();
    this.ComboMinNote = new ComboBox();
    this.CmdKeySig = new Button();
    this.SliderVolume = new asUiCtrls.Slider();
    this.TextLyric = new TextBox();
    this.TextVol = new TextBox();
    this.LabelDragPrompt = new Label();
    this.LabelHelpDecor = new Label();
    this.LabelStyle = new Label();
    this.Label5 = new Label();
    this.Label3 = new Label();
    this.LabelKey = new Label();
    this.ToolTip1 = new ToolTip(this.components);
    this.CmdInsertRests = new Button();
    this.CmdSamples = new Button();
    this.ListSamples = new ListBox();
    this.PictNoteKind = new PictureBox();
    this.PictDecor = new PictureBox();
    this.ts = new TabControl();
    this.tsNextNote = new TabPage();
    this.tsNoteProps = new TabPage();
    this.tsDecor = new TabPage();
    this.tsChord = new TabPage();
    this.tsSamples = new TabPage();
    ((ISupportInitialize)(this.PictNoteKind)).BeginInit();
    ((ISupportInitialize)(this.PictDecor)).BeginInit();
    this.ts.SuspendLayout();
    this.tsNextNote.SuspendLayout();
    this.tsNoteProps.SuspendLayout();
    this.tsDecor.SuspendLayout();
    this.tsChord.SuspendLayout();
    this.tsSamples.SuspendLayout();
    this.SuspendLayout();
    //
    // CheckDotted
    //
    this.CheckDotted.TabIndex = 10;
    this.CheckDotted.Text = "Dotted Note";
    this.ToolTip1.SetToolTip(this.CheckDotted, "Increases time for each note by 1/2");
    this.CheckDotted.Click += new EventHandler(this.CheckDotted_Click);
    //
    // CheckDuplet
    //
    this.CheckDuplet.TabIndex = 11;
    this.CheckDuplet.Text = "Duplet";
    this.ToolTip1.SetToolTip(this.CheckDuplet, "Causes next inserted note to be a duplet");
    this.CheckDuplet.Click += new EventHandler(this.CheckDuplet_Click);
    //
    // CheckTriplet
    //
    this.CheckTriplet.TabIndex = 11;
    this.CheckTriplet.Text = "Triplet";
    this.ToolTip1.SetToolTip(this.CheckTriplet, "Causes next inserted note to be a triplet");
    this.CheckTriplet.Click += new EventHandler(this.CheckTriplet_Click);
    //
    // CheckQuintuplet
    //
    this.CheckQuintuplet.TabIndex = 12;
    this.CheckQuintuplet.Text = "Quintuplet";
    this.ToolTip1.SetToolTip(this.CheckQuintuplet, "Causes next inserted note to be a quintuplet");
    this.CheckQuintuplet.Click += new EventHandler(this.CheckQuintuplet_Click);
    //
    // CheckSeptuplet
    //
    this.CheckSeptuplet.TabIndex = 12;
    this.CheckSeptuplet.Text = "Septuplet";
    this.ToolTip1.SetToolTip(this.CheckSeptuplet, "Causes next inserted note to be a septuplet");
    this.CheckSeptuplet.Click += new EventHandler(this.CheckSeptuplet_Click);
    //
    // CheckStaccato
    //
    this.CheckStaccato.TabIndex = 13;
    this.CheckStaccato.Text = "Staccato";
    this.ToolTip1.SetToolTip(this.CheckStaccato, "Causes next inserted note to be staccato");
    //
    // CmdHarmonize
    //
    this.CmdHarmonize.Location = new Point(229, 70);
    this.CmdHarmonize.Size = new Size(90, 20);
    this.CmdHarmonize.TabIndex = 17;
    this.CmdHarmonize.Text = "Harmonize...";
    this.CmdHarmonize.UseVisualStyleBackColor = true;
    this.ToolTip1.SetToolTip(this.CmdHarmonize, "Use this to automatically add harmony for each inserted note");
    this.CmdHarmonize.Click += new EventHandler(this.CmdHarmonize_Click);
    //
    // CmdTryAnother
    //
    this.CmdTryAnother.Location = new Point(229, 90);
    this.CmdTryAnother.Size = new Size(90, 20);
    this.CmdTryAnother.TabIndex = 18;
    this.CmdTryAnother.Text = "Another";
    this.ToolTip1.SetToolTip(this.CmdTryAnother, "Press this to generate an alternate harmony");
    this.CmdTryAnother.Visible = false;
    this.CmdTryAnother.UseVisualStyleBackColor = true;
    this.CmdTryAnother.Click += new EventHandler(this.CmdTryAnother_Click);
    //
    // SliderVolume
    //
    this.SliderVolume.AutoScale = false;
    this.SliderVolume.BorderColor = Color.DarkGray;
    this.SliderVolume.Image = 0;
    this.SliderVolume.Location = new Point(229, 93);
    this.SliderVolume.Size = new Size(90, 13);
    this.SliderVolume.Maximum = 100;
    this.SliderVolume.Minimum = 0;
    this.SliderVolume.Sensitivity = 50;
    this.SliderVolume.Style = 0;
    this.SliderVolume.TabIndex = 22;
    this.ToolTip1.SetToolTip(this.SliderVolume, "Volume of next note inserted");
    this.SliderVolume.Value = 0;
    this.SliderVolume.Scroll += new ScrollEventHandler(this.SliderVolume_Scroll);
    this.SliderVolume.MouseDown += new MouseEventHandler(this.SliderVolume_MouseDown);
    this.SliderVolume.MouseUp += new MouseEventHandler(this.SliderVolume_MouseUp);
    this.SliderVolume.ValueChanged += new EventHandler(this.SliderVolume_ValueChanged);
    //
    // TextVol
    //
    this.TextVol.BackColor = Color.LightGray;
    this.TextVol.Location = new Point(254, 106);
    this.TextVol.Size = new Size(40, 17);
    this.TextVol.TabIndex = 19;
    this.TextVol.TextAlign = HorizontalAlignment.Center;
    this.ToolTip1.SetToolTip(this.TextVol, "Volume of next note inserted");
    this.TextVol.Leave += new EventHandler(this.TextVol_LostFocus);
    //
    // CmdLyricsFont
    //
    this.CmdLyricsFont.Location = new Point(229, 49);
    this.CmdLyricsFont.Size = new Size(90, 21);
    this.CmdLyricsFont.TabIndex = 16;
    this.CmdLyricsFont.Text = "Lyrics Font...";
    this.ToolTip1.SetToolTip(this.CmdLyricsFont, "Set the font for displaying lyrics");
    this.CmdLyricsFont.UseVisualStyleBackColor = true;
    this.CmdLyricsFont.Click += new EventHandler(this.CmdLyricsFont_Click);
    //
    // CmdTracks
    //
    this.CmdTracks.Location = new Point(131, 71);
    this.CmdTracks.Size = new Size(90, 21);
    this.CmdTracks.TabIndex = 7;
    this.CmdTracks.Text = "Show Tracks...";
    this.ToolTip1.SetToolTip(this.CmdTracks, "Edit staffs for several tracks at once");
    this.CmdTracks.UseVisualStyleBackColor = true;
    this.CmdTracks.Visible = false;
    this.CmdTracks.Click += new EventHandler(this.CmdTracks_Click);
    //
    // CheckInsertMode
    //
    this.CheckInsertMode.Location = new Point(131, 92);
    this.CheckInsertMode.Size = new Size(85, 17);
    this.CheckInsertMode.TabIndex = 9;
    this.CheckInsertMode.Text = "Insert Mode";
    this.ToolTip1.SetToolTip(this.CheckInsertMode, "Insert / Overwrite Mode");
    this.CheckInsertMode.Click += new EventHandler(this.CheckInsertMode_Click);
    //
    // ComboLyricLine
    //
    this.ComboLyricLine.DropDownStyle = ComboBoxStyle.DropDownList;
    this.ComboLyricLine.Location = new Point(229, 5);
    this.ComboLyricLine.Size = new Size(90, 21);
    this.ComboLyricLine.TabIndex = 14;
    this.ToolTip1.SetToolTip(this.ComboLyricLine, "Controls which verse of lyrics is shown on the staff and for the current note in the field below.");
    this.ComboLyricLine.SelectedIndexChanged += new EventHandler(this.ComboLyricLine_SelectedIndexChanged);
    //
    // ComboGrid
    //
    this.ComboGrid.DropDownStyle = ComboBoxStyle.DropDownList;
    this.ComboGrid.Location = new Point(131, 27);
    this.ComboGrid.Size = new Size(90, 21);
    this.ComboGrid.TabIndex = 5;
    this.ToolTip1.SetToolTip(this.ComboGrid, "Controls how notes are displayed on a time line");
    this.ComboGrid.SelectedIndexChanged += new EventHandler(this.ComboGrid_SelectedIndexChanged);
    //
    // ComboZoom
    //
    this.ComboZoom.DropDownStyle = ComboBoxStyle.DropDownList;
    this.ComboZoom.Location = new Point(131, 49);
    this.ComboZoom.Size = new Size(90, 21);
    this.ComboZoom.TabIndex = 6;
    this.ComboZoom.SelectedIndexChanged += new EventHandler(this.ComboZoom_SelectedIndexChanged);
    //
    // ComboViewer
    //
    this.ComboViewer.DropDownStyle = ComboBoxStyle.DropDownList;
    this.ComboViewer.Location = new Point(131, 5);
    this.ComboViewer.Size = new Size(90, 21);
    this.ComboViewer.TabIndex = 4;
    this.ToolTip1.SetToolTip(this.ComboViewer, "Changes between Staff and Piano Roll");
    this.ComboViewer.SelectedIndexChanged += new EventHandler(this.ComboViewer_SelectedIndexChanged);
    //
    // ComboStyle
    //
    this.ComboStyle.DropDownStyle = ComboBoxStyle.DropDownList;
    this.ComboStyle.Location = new Point(35, 5);
    this.ComboStyle.Size = new Size(90, 21);
    this.ComboStyle.TabIndex = 0;
    this.ToolTip1.SetToolTip(this.ComboStyle, "Style of Staff");
    this.ComboStyle.SelectedIndexChanged += new EventHandler(this.ComboStyle_SelectedIndexChanged);
    //
    // CmdKeySig
    //
    this.CmdKeySig.Location = new Point(35, 27);
    this.CmdKeySig.Size = new Size(90, 21);
    this.CmdKeySig.TabIndex = 1;
    this.CmdKeySig.TextAlign = ContentAlignment.MiddleLeft;
    this.CmdKeySig.UseVisualStyleBackColor = true;
    this.ToolTip1.SetToolTip(this.CmdKeySig, "Click this to change the key signature");
    this.CmdKeySig.Click += new EventHandler(this.CmdKeySig_Click);
    //
    // ComboTimeSig
    //
    this.ComboTimeSig.DropDownStyle = ComboBoxStyle.DropDownList;
    this.ComboTimeSig.Location = new Point(35, 49);
    this.ComboTimeSig.Size = new Size(90, 21);
    this.ComboTimeSig.TabIndex = 2;
    this.ToolTip1.SetToolTip(this.ComboTimeSig, "Click this to change the time signature");
    this.ComboTimeSig.SelectedIndexChanged += new EventHandler(this.ComboTimeSig_SelectedIndexChanged);
    //
    // ComboMinNote
    //
    this.ComboMinNote.DropDownStyle = ComboBoxStyle.DropDownList;
    this.ComboMinNote.Location = new Point(35, 71);
    this.ComboMinNote.Size = new Size(90, 21);
    this.ComboMinNote.TabIndex = 3;
    this.ToolTip1.SetToolTip(this.ComboMinNote, "Smallest note to show");
    this.ComboMinNote.SelectedIndexChanged += new EventHandler(this.ComboMinNote_SelectedIndexChanged);
    //
    // CheckLockScore
    //
    this.CheckLockScore.Location = new Point(35, 92);
    this.CheckLockScore.Size = new Size(85, 17);
    this.CheckLockScore.TabIndex = 8;
    this.CheckLockScore.Text = "Lock Score";
    this.ToolTip1.SetToolTip(this.CheckLockScore, "Check this to experiment with notes on the piano without inserting them into the song.");
    this.CheckLockScore.Click += new EventHandler(this.CheckLockScore_Click);
    //
    // TextLyric
    //
    this.TextLyric.Location = new Point(229, 27);
    this.TextLyric.Multiline = true;
    this.TextLyric.Size = new Size(90, 21);
    this.TextLyric.TabIndex = 15;
    this.TextLyric.TabStop = false;
    this.ToolTip1.SetToolTip(this.TextLyric, "Enter lyrics for current note");
    this.TextLyric.TextChanged += new EventHandler(this.TextLyric_TextChanged);
    this.TextLyric.Leave += new EventHandler(this.TextLyric_LostFocus);
    //
    // LabelStyle
    //
    this.LabelStyle.Location = new Point(0, 8);
    this.LabelStyle.Size = new Size(34, 17);
    this.LabelStyle.TabIndex = 23;
    this.LabelStyle.Text = "Style";
    this.LabelStyle.TextAlign = ContentAlignment.MiddleRight;
    //
    // Label5
    //
    this.Label5.Location = new Point(0, 74);
    this.Label5.Size = new Size(34, 17);
    this.Label5.TabIndex = 25;
    this.Label5.Text = "Show";
    this.Label5.TextAlign = ContentAlignment.MiddleRight;
    //
    // Label3
    //
    this.Label3.Location = new Point(0, 52);
    this.Label3.Size = new Size(34, 17);
    this.Label3.TabIndex = 24;
    this.Label3.Text = "Time";
    this.Label3.TextAlign = ContentAlignment.MiddleRight;
    //
    // LabelKey
    //
    this.LabelKey.Location = new Point(0, 30);
    this.LabelKey.Size = new Size(34, 17);
    this.LabelKey.TabIndex = 26;
    this.LabelKey.Text = "Key";
    this.LabelKey.TextAlign = ContentAlignment.MiddleRight;
    //
    // PictNoteKind
    //
    this.PictNoteKind.TabIndex = 30;
    this.PictNoteKind.TabStop = false;
    this.ToolTip1.SetToolTip(this.PictNoteKind, "Click to change duration of inserted notes, or drag them to the staff");
    this.PictNoteKind.QueryContinueDrag += new QueryContinueDragEventHandler(this.PictNoteKind_QueryContinueDrag);
    this.PictNoteKind.MouseMove += new MouseEventHandler(this.PictNoteKind_MouseMove);
    this.PictNoteKind.MouseDown += new MouseEventHandler(this.PictNoteKind_MouseDown);
    this.PictNoteKind.Paint += new PaintEventHandler(this.PictNoteKind_Paint);
    this.PictNoteKind.MouseUp += new MouseEventHandler(this.PictNoteKind_MouseUp);
    this.PictNoteKind.GiveFeedback += new GiveFeedbackEventHandler(this.PictNoteKind_GiveFeedback);
    //
    // LabelDragPrompt
    //
    this.LabelDragPrompt.TabIndex = 20;
    this.LabelDragPrompt.Text = "Drag a symbol to the staff or click it and play the keyboard";
    //
    // CmdInsertRest
    //
    this.CmdInsertRest.TabIndex = 21;
    this.CmdInsertRest.Text = "Insert Rest";
    this.CmdInsertRest.UseVisualStyleBackColor = true;
    this.ToolTip1.SetToolTip(this.CmdInsertRest, "Insert a rest at the current position");
    this.CmdInsertRest.Click += new EventHandler(this.CmdInsertRest_Click);
    //
    // CmdInsertRests
    //
    this.CmdInsertRests.TabIndex = 22;
    this.CmdInsertRests.Text = "...";
    this.ToolTip1.SetToolTip(this.CmdInsertRests, "Insert several rests at the current position");
    this.CmdInsertRests.UseVisualStyleBackColor = true;
    this.CmdInsertRests.Click += new EventHandler(this.CmdInsertRests_Click);
    //
    // CmdMicNote
    //
    this.CmdMicNote.TabIndex = 22;
    this.CmdMicNote.TabStop = false;
    this.ToolTip1.SetToolTip(this.CmdMicNote, "Insert note being sung into microphone");
    this.CmdMicNote.UseVisualStyleBackColor = true;
    this.CmdMicNote.Click += new EventHandler(this.CmdMicNote_Click);
    //
    // PictDecor
    //
    this.PictDecor.Location = new Point(5, 5);
    this.PictDecor.Size = new Size(346, 101);
    this.PictDecor.TabIndex = 35;
    this.PictDecor.TabStop = false;
    this.PictDecor.Visible = false;
    this.PictDecor.QueryContinueDrag += new QueryContinueDragEventHandler(this.PictDecor_QueryContinueDrag);
    this.PictDecor.MouseMove += new MouseEventHandler(this.PictDecor_MouseMove);
    this.PictDecor.MouseDown += new MouseEventHandler(this.PictDecor_MouseDown);
    this.PictDecor.Paint += new PaintEventHandler(this.PictDecor_Paint);
    this.PictDecor.MouseUp += new MouseEventHandler(this.PictDecor_MouseUp);
    this.PictDecor.GiveFeedback += new GiveFeedbackEventHandler(this.PictDecor_GiveFeedback);
    //
    // LabelHelpDecor
    //
    this.LabelHelpDecor.Location = new Point(5, 115);
    this.LabelHelpDecor.Size = new Size(146, 32);
    this.LabelHelpDecor.TabIndex = 2;
    this.LabelHelpDecor.Text = "Drag a symbol to the staff";
    //
    // CmdSamples
    //
    this.CmdSamples.Location = new Point(5, 5);
    this.ListSamples.Location = new Point(5, 26);
    this.CmdSamples.Size = new Size(105, 21);
    this.CmdSamples.TabIndex = 22;
    this.CmdSamples.Text = "Audio Samples...";
    this.CmdSamples.UseVisualStyleBackColor = true;
    this.CmdSamples.Click += new EventHandler(this.CmdSamples_Click);
    //
    // ListSamples
    //
    this.ListSamples.Size = new Size(105, 75);
    this.ToolTip1.SetToolTip(this.ListSamples, "Drag samples from here to the staff to add them to the song");
    this.ListSamples.MouseDown += new MouseEventHandler(this.ListSamples_MouseDown);
    this.ListSamples.MouseMove += new MouseEventHandler(this.ListSamples_MouseMove);
    this.ListSamples.MouseUp += new MouseEventHandler(this.ListSamples_MouseUp);
    this.ListSamples.GiveFeedback += new GiveFeedbackEventHandler(this.ListSamples_GiveFeedback);
    this.ListSamples.QueryContinueDrag += new QueryContinueDragEventHandler(this.ListSamples_QueryContinueDrag);
    //
    // ts
    //
    this.ts.Location = new Point(330, 0);
    this.ts.Size = new Size(1200, 120);
    this.ts.Alignment = TabAlignment.Left;
    this.ts.SizeMode = TabSizeMode.Fixed;
    this.ts.ItemSize = new Size(18, 70);
    this.ts.DrawMode = TabDrawMode.OwnerDrawFixed;
    this.ts.Controls.Add(this.tsNextNote);
    this.ts.Controls.Add(this.tsNoteProps);
    this.ts.Controls.Add(this.tsDecor);
    this.ts.Controls.Add(this.tsChord);
    this.ts.Controls.Add(this.tsSamples);
    this.ts.TabIndex = 40;
    this.ts.SelectedIndexChanged += new EventHandler(this.ts_SelectedIndexChanged);
    this.ts.DrawItem += new DrawItemEventHandler(this.ts_DrawItem);
    //
    // tsNextNote
    //
    this.tsNextNote.TabIndex = 0;
    this.tsNextNote.Text = "Next Note";
    //
    // tsNoteProps
    //
    this.tsNoteProps.TabIndex = 0;
    this.tsNoteProps.Text = "Properties";
    //
    // tsDecor
    //
    this.tsDecor.Controls.Add(this.PictDecor);
    this.tsDecor.Controls.Add(this.LabelHelpDecor);
    this.tsDecor.TabIndex = 0;
    this.tsDecor.Text = "Decor";
    //
    // tsChord
    //
    this.tsChord.TabIndex = 0;
    this.tsChord.Text = "Chord";
    //
    // tsSamples
    //
    this.tsSamples.Controls.Add(this.CmdSamples);
    this.tsSamples.Controls.Add(this.ListSamples);
    this.tsSamples.TabIndex = 0;
    this.tsSamples.Text = "Samples";
    //
    // TrkCompose
    //
    this.AutoScaleDimensions = new SizeF(6F, 13F);
    this.AutoScaleMode = AutoScaleMode.Font;
    this.ClientSize = new Size(995, 120);
    this.ControlBox = false;
    this.Controls.Add(this.CmdTryAnother);
    this.Controls.Add(this.CmdLyricsFont);
    this.Controls.Add(this.CmdTracks);
    this.Controls.Add(this.ComboLyricLine);
    this.Controls.Add(this.ComboGrid);
    this.Controls.Add(this.ComboZoom);
    this.Controls.Add(this.ComboViewer);
    this.Controls.Add(this.ComboStyle);
    this.Controls.Add(this.ComboMinNote);
    this.Controls.Add(this.ComboTimeSig);
    this.Controls.Add(this.CmdKeySig);
    this.Controls.Add(this.CheckLockScore);
    this.Controls.Add(this.LabelStyle);
    this.Controls.Add(this.Label5);
    this.Controls.Add(this.Label3);
    this.Controls.Add(this.LabelKey);
    this.Controls.Add(this.TextLyric);
    this.Controls.Add(this.CheckInsertMode);
    this.Controls.Add(this.CmdHarmonize);
    this.Controls.Add(this.SliderVolume);
    this.Controls.Add(this.TextVol);
    this.Controls.Add(this.ts);
    this.FormBorderStyle = FormBorderStyle.FixedSingle;
    this.KeyPreview = true;
    this.MaximizeBox = false;
    this.MinimizeBox = false;
    this.Name = "TrkCompose";
    this.ShowInTaskbar = false;
    this.StartPosition = FormStartPosition.Manual;
    ((ISupportInitialize)(this.PictNoteKind)).EndInit();
    ((ISupportInitialize)(this.PictDecor)).EndInit();
    this.ts.ResumeLayout(false);
    this.ts.PerformLayout();
    this.tsNextNote.ResumeLayout(false);
    this.tsNextNote.PerformLayout();
    this.tsNoteProps.ResumeLayout(false);
    this.tsNoteProps.PerformLayout();
    this.tsDecor.ResumeLayout(false);
    this.tsDecor.PerformLayout();
    this.tsChord.ResumeLayout(false);
    this.tsChord.PerformLayout();
    this.tsSamples.ResumeLayout(false);
    this.tsSamples.PerformLayout();
    this.ResumeLayout(false);
    this.PerformLayout();
} // InitializeComponent



/// <summary>
/// Returns obj as a TrkCompose when CastUtil reports it derives from TrkCompose, otherwise null.
/// </summary>
public static TrkCompose TrkComposeOfObj(object obj)
{
    if(CastUtil.DerivesFrom(obj, typeof(TrkCompose)))
    return (TrkCompose)obj; // Valid form if compose form.
    return null;
}


// At any time only one of these note composer dialogs is active.  This object
// variable being non-zero indicates that the dialog is currently open.
private static TrkCompose m_pformActive = null;

/// <summary>
/// Each call builds a new form and replaces m_pformActive, so the static helpers always act on the
/// most recently created one.
/// </summary>
public static TrkCompose CreateEditForm()
{
    m_pformActive = new TrkCompose();
    return m_pformActive;
} // CreateEditForm






/// <summary>
/// False both when no form exists and when it exists but is hidden.
/// </summary>
public static bool IsEditFormVisible()  
{
    return (m_pformActive != null) && m_pformActive.Visible;
}

public static TrkCompose Active()
{
    return m_pformActive;
}

/// <summary>
/// Returns -1 when no form is active even if m_iLoop still holds a loop index.
/// </summary>
public static int LoopBeingEdited()
{
    if(m_pformActive != null) 
    {
        return m_iLoop;
    }
    return -1;
}

/// <summary>
/// Tests only the static m_iLoop, so it can report a loop while no form is active; NewSong and the
/// close branch of ShowHide reset it to -1.
/// </summary>
public static bool IsEditingLoop()
{
    return ((m_iLoop >= 0));
}

public static void NewSong()
{
    m_iLoop = -1;
}


/// <summary>
/// Tells PageMgr that form 10 is unloaded; the close branch of ShowHide makes the same call.
/// </summary>
protected override void OnFormClosed(FormClosedEventArgs e)
{
    PageMgr.FormIsUnloaded(10);
    base.OnFormClosed(e);
}

// This implements the Edit Userface code for the edit form iForm.
//
protected override void OnKeyPress(KeyPressEventArgs e)
{
char ch;
    ch = e.KeyChar;
// With KeyPreview on, the form sees each character before the focused control: Enter commits the
// typed lyric and is swallowed, backspace passes through to the text box, and all other control
// characters are swallowed.
if(ch < 0x20)
{
    switch(ch)
    {
    case (char)(0x0D): // Accept input.
        LyricFlush();
        e.Handled = true;
     break;

    case (char)(0x08): // Edit keys.
     break;

        default:
     // Ignore other control keys.
        e.Handled = true;
     break;
    }  // switch
}  // if
} // OnKeyPress



// This handles all combinations of form show, unhide, hide and close.
//
public override bool ShowHide(int flags)
{
int iDecor;
bool fFlag;
Size pp;

    // Show branch: events are ignored throughout, and the steps below read the active staff,
    // track, volume, time signature and min-note settings before UpdateControls paints the state.
    if((flags & 2) != 0)
    {
        m_fIgnoreEvents = true;
        m_pformTrkStaff = TrkStaff.Active();

        PageMgr.InstrumentViewerFillCombo(ComboViewer, this.ToolTip1);
        UiCtrl.SetCtrlListIndex(ComboViewer, 0);
        // Start by restoring cached session settings
        m_flagsHarmonize = (short)(RegUtilAs.GetRegSettingLong(TrkCompose.SZ_HFL, 0) & ~8);
        if(this.Cursor == Cursors.WaitCursor && (g.MDI.Cursor) == Cursors.Default) // Don't show busy cursor around focus
        this.Cursor = Cursors.Default;
        if(this.Cursor == Cursors.WaitCursor && (g.MDI.Cursor) == Cursors.Default) // Don't show busy cursor around focus
        this.Cursor = Cursors.Default;
        Kybd.EchoNotes(false);
        SetTrackOrLoop(Core.TrackActive());
        SliderVolume.Minimum = 1; // Don't allow pressing keyboard to turn off note.
        SliderVolume.Maximum = PageMgr.VolUserOfVol127(127);
        SetNoteVolume(RegUtilAs.GetRegSettingLong(SZ_VolNoteDef, 64));
        UiCtrl.SetCheckBox(CheckLockScore, RegUtilAs.TestRegBit(118));
        PosMgr.SetStepMode(false); // step mode currently not on.
        SeqMgr.TimeSigComboInit(ComboTimeSig);
        PageMgr.SetKeyHandler(2);
        // Removing extra end-of-track rests should not mark the song as changed, so the modified
        // flag is read first and written back afterwards.
        if(m_iTrack > 0)
        {
            fFlag = SeqMgr.IsSeqModified();
            TrkUtil.DeleteExtraEndOfRests(((AsNative.ITracks)g.Tracks)[m_iTrack]);
            SeqMgr.SetSeqModifiedTo(fFlag);
        }
        DecorPaletteInit();
        UpdateSamples();
        PictNoteKind.Size = new Size(140, 37);
        PageMgr.ShowFormFlickerFree(this);
        // m_maskTabs starts at 0 from AfterConstructed, so setting FTAB_Initialized here is a
        // change and makes UpdateTabs build the tab pages.
        UpdateTabs(FTAB_Initialized, FTAB_Initialized); // This initializes form
        UiCtrl.SetListIndexOfItemData(ComboMinNote, Quantize.GetRegNlenMinNote());
        UpdateControls();
        // The current MIDI handler is saved so the hide branch can restore it.
        m_iMidiHandler = SynthMgr.GetMidiHandler();

        if(!RegUtilAs.TestRegBit(101))
            RegUtilAs.SetRegBit(33);
        // Flag 4 lets a caller show the form without creating the chord builder tab content.
        if((flags & 4) == 0)
            ShowTs(true);
        // Events are accepted again only after every control has been set from stored state.
        m_fIgnoreEvents = false;
    } // if show

    // Unhide branch: MIDI input goes to handler 8 while the form is visible, and the hint tips are
    // offered for the grid, tracks and min-note controls.
    if((flags & 8) != 0)
    {
        SynthMgr.SetMidiHandler(8);
        pp = MDI.ScaleSize(300, 100);
        DlgShowTip.ShowTip(RsrcUtl.StringRsrc0(393), "", ComboGrid, 101, pp, false);
        if(AddinMgr.g_handlerMultiView != null)
        {
            pp = MDI.ScaleSize(260, 70);
            DlgShowTip.ShowTip("Press this to edit several tracks at the same time.", "", CmdTracks, 129, pp, true);
        } // if viewer

        pp = MDI.ScaleSize(320, 70);
        DlgShowTip.ShowTip("Initially, only 16th notes or longer are displayed.\r\nThis lets you display notes as short as 64th notes.", "", ComboMinNote, 113, pp, false);
    } // if unhide

    // Hide branch: harmonizer flags and the four voice ranges are saved for the next session, and
    // key echo, MIDI handler and key handler are put back.
    if((flags & 32) != 0)
    {
        // Save wide settings here
        RegUtilAs.SetRegSettingLong(SZ_HFL, m_flagsHarmonize); // Save on Hide for next session
        // From legacy when custom low/high were in user interface.
        for(iDecor = 0; iDecor <= 3; iDecor++)
        {
            RegUtilAs.SetRegSettingLong(SZ_VLN + Convert.ToString(iDecor), m_rgVoiceLowNote[iDecor]);
            RegUtilAs.SetRegSettingLong(SZ_VHN + Convert.ToString(iDecor), m_rgVoiceHighNote[iDecor]);
        } // for
        Kybd.EchoNotes(true);
        // If handler 8 was already active when the form was shown, -1 is restored instead of 8.
        if(m_iMidiHandler == 8) // Never leave harp redirected.
        m_iMidiHandler = -1;
        Hide();
        SynthMgr.SetMidiHandler(m_iMidiHandler);
        PageMgr.SetKeyHandler(0);
    } // if hide

    // Close branch: the chord builder and properties panel are removed, and the shared track, loop
    // and track object are reset so the static helpers no longer act on this song.
    if((flags & 64) != 0)
    {
        ShowTs(false);
        Hide();
        m_pformActive = null;
        m_iTrack = -1;
        m_iLoop = -1;
        m_trk = null;
        PageMgr.FormIsUnloaded(10);
    } // if close

    return true;
} // ShowHide


/// <summary>
/// If a loop is being edited but the given track is not the one that loop was saved from (or the
/// loop index is beyond LoopMgr.LoopCount), loop editing stops; then m_trk becomes the loop's
/// track, the indexed song track for 1 and up, or null.
/// </summary>
public override void SetTrackOrLoop(int iTrackOrLoop)
{
    m_iTrack = iTrackOrLoop;
    if(IsEditingLoop())
    {
    int iTrackScore;

        iTrackScore = (m_iLoop < LoopMgr.LoopCount())
        ? LoopMgr.ITrackSaveOfLoop(m_iLoop)
        : -1;
        if(iTrackOrLoop != iTrackScore)
        m_iLoop = -1;
    } // if

    if(IsEditingLoop())
    m_trk = LoopMgr.TrackOfLoop(m_iLoop);
    else if(iTrackOrLoop >= 1)
    m_trk = ((AsNative.ITracks)g.Tracks)[m_iTrack];
    else m_trk = null;
    UpdateControls();
    // Swing is read again for each new track because NoteDuration and InsertRests depend on it for
    // eighth notes.
    m_fSwing8thNotes = TrkUtil.DoesTrackSwing(iTrackOrLoop);
    if(m_pChordBuilder != null)
    m_pChordBuilder.SetTrackOrLoop(iTrackOrLoop);
} // SetTrackOrLoop


/// <summary>
/// Called when the cursor moves: any typed lyric is written at its old position before m_ticksLyric
/// takes the new position; in the reverse order the text would land on the new note.
/// </summary>
public override void UpdatePosition(bool fForceTop)
{
int cnt;

    if(m_iTrack > 0)
    {
        cnt = ((AsNative.ITracks)g.Tracks).Count();
        // Skipped while playing or recording, and when m_iTrack is past the song's track count.
        if(m_iTrack <= cnt && !RecPlay.IsPlayingOrRecording())
        {
            LyricFlush();
            m_ticksLyric = PosMgr.GetPosTicks();
            UpdateTextLyric();
        } // if > 0
    } // if

    UpdateControls();

    // Having moved the selection position to a new part of the page, the harmonize-another altenative should be gone.
    if(m_fTryAnotherActive == false)
    {
        ShowHideHarmonizeAnother(false);
    } // if

} // UpdatePosition


/// <summary>
/// Sizes the tab strip and every page to the MDI client width and a scaled 120 pixel height, then
/// chooses which tabs fit.
/// </summary>
public override void Resized()
{
int dyTabs;
int cx;

    if(AddinMgr.g_handlerMultiView != null && IsEditingLoop() == false)
    CmdTracks.Visible = true;
    cx = MDI.GetClientWidth();
    dyTabs = MDI.ScaleY(120);
    ts.Size = new Size(cx, dyTabs);
    foreach(Control ctrl in ts.Controls)
    {
        ctrl.Size = new Size(cx, dyTabs);
    } // foreach
    cx = ClientSize.Width;
    int maskTabs;
    maskTabs = 0;
    // Example with unit scaling: a 1000 pixel client sets only TooNarrow (Next Note tab shown,
    // Properties hidden); 1300 sets both; 1600 sets only TooWide (Next Note controls on the form,
    // Properties tab shown).
    if(cx < MDI.ScaleX(1500))
    maskTabs |= FTAB_TooNarrowForNoteProps;
    if(cx > MDI.ScaleX(1200))
    maskTabs |= FTAB_TooWideForNextNote;
    UpdateTabs(FTAB_TooNarrowForNoteProps | FTAB_TooWideForNextNote, maskTabs);
    // The properties panel, if present, is laid out again for the new page size.
    if(m_pNoteProps != null)
        m_pNoteProps.LayoutEditForm(0, tsNoteProps.ClientSize, false);
} // Resized


/// <summary>
/// Returns the slider value on the user scale, not 0..127; PageMgr.Vol127OfVolUser converts it
/// where needed.
/// </summary>
public int GetNoteVol()
{
    return SliderVolume.Value; // Assume user set the volume.
} // GetNoteVol

public static int NoteKind()
{
    return m_iNoteKind;
} // NoteKind

public static int LyricLine()
{
    return m_iLineLyric;
} // LyricLine

/// <summary>
/// Unlike SetTrackOrLoop this only sets the loop; a negative iLoop clears loop editing but leaves
/// m_trk and swing as they were.
/// </summary>
public static void SetLoop(int iLoop)
{
    m_iLoop = iLoop;
    if(iLoop >= 0)
    {
        m_trk = LoopMgr.TrackOfLoop(iLoop);
        m_fSwing8thNotes = TrkUtil.DoesTrackSwing(m_trk);
    } // if
} // SetLoop

public static void InsertTimeAtCurPos(int ticksCur, int ticksDuration)
{
    // Shifts later content of m_trk by ticksDuration starting at ticksCur, which is how
    // InsertRestAt makes room in insert mode.
    TrkUtil.InsertTicksAtPos1(m_trk, ticksCur, ticksDuration);
} // InsertTimeAtCurPos

/// <summary>
/// Only flag value 3 for an unchanged track index reloads the form for the same track.
/// </summary>
public static void NotifyTrackIndexChange(int flags, int iTrack, int iTrackNew)
{
    if(m_pformActive != null && iTrack == iTrackNew)
    {
        if(flags == 3)
            m_pformActive.SetTrackOrLoop(m_iTrack);
    } // if
} // NotifyTrackIndexChange


/// <summary>
/// Loops keep their own undo history through LoopMgr, and the loop's track is invalidated;
/// otherwise the undo is taken on the song track.
/// </summary>
public static void MyCaptureUndo(string strUndoTip)
{
    if(IsEditingLoop())
    {
        LoopMgr.CaptureUndoLoop(m_iLoop, strUndoTip);
        LoopMgr.InvalidateTrack(m_iTrack, false);
    } // if loop
    else
        Undo.CaptureUndoTrack(m_iTrack, strUndoTip);
} // MyCaptureUndo


public static void EnableLyricsView()
{
    if(m_pformActive != null)
    {
        if(m_pformActive.ComboLyricLine.SelectedIndex <= 0) // Enable view only if it is disabled now
            m_pformActive.ComboLyricLine.SelectedIndex = 1;
    } // if
}


public bool HandleShortcut(int iShortcut)
{
    // Every shortcut needs the staff form, so none is handled while it is missing.
    if(m_pformTrkStaff == null) return false;

    switch(iShortcut)
    {
    case 2:
        SeqMgr.InsertTrack(0);
        break;

    case 0:
    case 1:
    case 14:
    case 15:
    case 24:
    case 44:
    case 45:
    case 46:
    case 47:
    case 49:
    case 50:
        m_pformTrkStaff.HandleShortCut(iShortcut);
        break;

    // Negative arguments select a step size rather than a volume: -2 and -3 per the comment on
    // StaffChangeNoteVolOverRange.
    case 42:
        StaffChangeNoteVolOverRange(-2);
        break;

    case 43:
        StaffChangeNoteVolOverRange(-3);
        break;

    case 16: // dotted note
    {
        int ch;

        if(CheckDotted.Enabled == false) break;
        // Reads the box and writes the opposite state, toggling it; the palette is repainted
        // because it draws dots when Dotted is on.
        ch = UiCtrl.TestCheckBox(CheckDotted) ? 0 : 1;
        UiCtrl.SetCheckBox(CheckDotted, ch != 0);
        PictNoteKind.Invalidate();
        break;
    }

    case 17: // rest
        InsertRests(1);
        break;

    case 18:
    case 19:
    case 20:
    case 21:
    case 22:
    case 23:
        // Shortcuts 18..23 pick note kinds 0..5 (shortcut 20 gives kind 2); kind 6 is reachable
        // only by clicking the palette.
        m_iNoteKind = iShortcut - 18;
        UpdateControls();
        break;

    case 35: // lock score
    {
        int ch;

        ch = UiCtrl.TestCheckBox(CheckLockScore) ? 0 : 1;
        UiCtrl.SetCheckBox(CheckLockScore, ch != 0);
        break;
    }

    case 37:
    {
        int iDir;

        // Passes true when registry bit 226 is clear, which is the state CheckInsertMode_Click
        // stores for Insert Mode on.
        iDir = RegUtilAs.TestRegBit(226) ? 0 : 1;
        m_pformTrkStaff.IterateOverRange(-1, -3, "Longer", iDir != 0);
        break;
    }

    case 38:
    {
        int iDir;

        iDir = RegUtilAs.TestRegBit(226) ? 0 : 1;
        m_pformTrkStaff.IterateOverRange(-1, -2, "Shorter", iDir != 0);
        break;
    }

    default:   
     return false;
    } // switch

    return true;
} // HandleShortcut


/// <summary>
/// Handles MIDI events: a note start from any source becomes an inserted note (or a chord-builder
/// note, or just a played sound when the score is locked), and start and stop events from external
/// devices are echoed to the active track's synth.
/// </summary>
public void HandleMidiEvent(int idevidIn, int msecEvent, int evkind, int iParm1, int iParm2)
{
int ticksCur;
int ch;
bool fMidiNoteLocal;

    // An idevidIn of -1 marks a note from within the program rather than from a MIDI device.
    fMidiNoteLocal = (idevidIn == -1);
    ch = TrkUtil.TrackChan(m_iTrack);

    if(evkind == 0x9000)
    {
        if((RecPlay.IsPlaying() == false))
        {
            // The chord builder gets the note first; only when it declines is the note inserted or
            // played.
            if(m_pChordBuilder == null || m_pChordBuilder.HandleMidiNoteOn(iParm1) == false)
            {
                // With Lock Score on the staff is not changed; local notes are sounded on the
                // track's channel (0 if it has none) for 450 at the current note volume.
                if(UiCtrl.TestCheckBox(CheckLockScore)) // test for inserting rests
                {
                    if(fMidiNoteLocal) // Don't echo midi in sound
                    {
                        if(ch < 0) ch = 0;
                        SynthMgr.PlayNote(iParm1, ch, m_iTrack, m_iVolNote127, 450);
                    } // if
                }
                else
                {
                    ticksCur = PosMgr.GetPosTicks();
                    // Synthesizer needs significant time to start playing after program change
                    if(System.Math.Abs(msecEvent - Module1.ppq) < 120)
                        ticksCur = Module1.ppp;
                    // Module1.ppq and Module1.ppp keep the time and tick of the last inserted
                    // note, so a note within 120 ms of it goes to the same tick: previous at 1000
                    // ms on tick 960, this one at 1080 ms, 80 < 120, so tick 960 again.
                    Module1.ppq = msecEvent;
                    Module1.ppp = ticksCur;
                    // Only notes from within the program ask InsertNoteOrChord to harmonize.
                    int iHarmonize = fMidiNoteLocal ? 1 : 0;
                    MyCaptureUndo("Insert note");
                    InsertNoteOrChord(iParm1, ticksCur, iHarmonize);
                } // if !rest
            } // if
        } // if
    } // if evNoteStart

    // External device notes are echoed so they are heard; local notes are not echoed here.
    if(fMidiNoteLocal == false && (evkind == 0x9000 || evkind == 0x8000))
    {
        SynthMgr.CanEchoToActiveTracksSynth();
        SynthMgr.ActiveTrackEchoMidiEvent(evkind, iParm1, iParm2);
    } // if

} // HandleMidiEvent


// This gets first crack at keys in editing the music.
//
public bool VirtualPianoKey(int keyCode, int iShiftAltCtrl)
{
// Keys with Ctrl or Alt are left to other handlers; the OEM punctuation codes are changed to their
// ASCII characters before the keyboard form sees them.
bool fHandled = false;

    if((iShiftAltCtrl & (int)KMASK.Ctrl) != 0)
    return false;
    if((iShiftAltCtrl & (int)KMASK.Alt) != 0)
    return false;

    if(keyCode == (int)Keys.OemSemicolon)
    keyCode = ';';
    else if(keyCode == (int)Keys.Oemplus)
    keyCode = '=';
    else if(keyCode == (int)Keys.Oemcomma)
    keyCode = ',';
    else if(keyCode == (int)Keys.OemPeriod)
    keyCode = '.';
    else if(keyCode == (int)Keys.OemQuestion)
    keyCode = '/';
    else if(keyCode == (int)Keys.OemOpenBrackets)
    keyCode = '[';
    else if(keyCode == (int)Keys.OemCloseBrackets)
    keyCode = ']';

    // When the keyboard form (form 4) is loaded it takes the key first, with the slider's volume.
    if(PageMgr.IsFormLoaded(4))
    {
        fHandled = Kybd.Active().HandleKey(keyCode, iShiftAltCtrl, GetNoteVol());
        if(fHandled) return fHandled;
    }

    // Only key-up events reach the function keys, so one press acts once; any other key-up or any
    // key-down not taken above returns false.
    if((iShiftAltCtrl & (int)KMASK.KeyUp) != 0)
    {
        fHandled = true;
        if(keyCode >= (int)Keys.F1 && keyCode <= (int)Keys.F6)
        {
            // F1 through F6 pick note kinds 0..5, for example F3 gives kind 2.
            m_iNoteKind = keyCode - (int)Keys.F1;
            UpdateControls();
        }
        else if(keyCode == (int)Keys.F7)
        {
        int ch;

            if(CheckDotted.Enabled)
            {
                ch = UiCtrl.TestCheckBox(CheckDotted) ? 0 : 1;
                UiCtrl.SetCheckBox(CheckDotted, ch != 0);
                PictNoteKind.Invalidate();
            }
        }
        else if(keyCode == (int)Keys.F8)
        {
        int ch;
            if(CheckStaccato.Enabled)
            {
                ch = UiCtrl.TestCheckBox(CheckStaccato) ? 0 : 1;
                UiCtrl.SetCheckBox(CheckStaccato, ch != 0);
            }
        } // F8
        else if(keyCode == (int)Keys.F9)
        {
            InsertRests(1);
        } // F9
        else if(keyCode == (int)Keys.F11)
        {
        int ch;

            if(CheckTriplet.Enabled)
            {
                ch = UiCtrl.TestCheckBox(CheckTriplet) ? 0 : 1;
                UiCtrl.SetCheckBox(CheckTriplet, ch != 0);
            }
        }
        else
            fHandled = false;

    } // if keyUp
    return fHandled;
}  // VirtualPianoKey

public void UpdateKey()
{
    UpdateControls();
}

#region toolStaff


public void CycleLyrics()
{
    if(TrkStaff.Active() != null) // If main staff not setup, then ignore the lyrics
    {
        if(TrkStaff.Active().AnyVersesBeyondThisLine() == false)
        {
            m_iLineLyric = 0;
        } // if
        else
        {
            m_iLineLyric = m_iLineLyric + 1;
            m_iLineLyric = m_iLineLyric & 0x0007;
        } // if
    } // if
    m_fCycleLyricsCalled = true;
    SetLyricLine(m_iLineLyric); // Wrap around the end.
} // CycleLyrics


public void CycleLyricsDone()
{
    if(m_fCycleLyricsCalled)
    {
        SetLyricLine(0);
        m_fCycleLyricsCalled = false;
    } // if
} // CycleLyricsDone


/// <summary>
/// Skipped while events are ignored so it cannot interfere with ComboMinNote_SelectedIndexChanged
/// writing the registry.
/// </summary>
public void UpdateNlenMinNote()
{
    if(m_fIgnoreEvents == false)
    UiCtrl.SetListIndexOfItemData(ComboMinNote, Quantize.GetRegNlenMinNote());
} // UpdateNlenMinNote




/// <summary>
/// The Another button shares its space with the volume slider and its text box, so showing one
/// hides the other two.
/// </summary>
public void ShowHideHarmonizeAnother(bool fShow)
{
    CmdTryAnother.Visible = fShow;
    SliderVolume.Visible = fShow == false;
    TextVol.Visible = fShow == false;
} // ShowHideHarmonizeAnother



/// <summary>
/// Returns the length in ticks of the next inserted note from the note kind and the enabled check
/// boxes; ticksPos is -1 where no position is known.
/// </summary>
public int NoteDuration(int ticksPos)
{
int ticks;

    // Kind 0 is four quarters and each kind halves it: with 480 ticks per quarter, kind 0 gives
    // 1920, kind 2 gives 480, kind 6 gives 30.
    ticks = (SeqMgr.TicksPerQNote() * 4) >> m_iNoteKind;
    // Only kind 3 is adjusted for swing, and TrkUtil may change both the position and the length
    // for the track.
    if(m_iNoteKind == 3 && m_fSwing8thNotes)
    {
        TrkUtil.ConvertTimeToSwing(ref ticksPos, ref ticks, m_trk);
    } // if
    if(CheckDotted.Enabled && UiCtrl.TestCheckBox(CheckDotted))
    {
        ticks = ticks * 3 / 2;
    } // if
    if(CheckDuplet.Enabled && UiCtrl.TestCheckBox(CheckDuplet))
    {
        ticks = ticks * 3 / 2;
    } // if
    // Each checked and enabled modifier applies in this order: a 480 tick quarter becomes 720 with
    // Dotted or Duplet, 320 with Triplet, 192 with Quintuplet and 137 with Septuplet, integer
    // division dropping the rest.
    if(CheckTriplet.Enabled && UiCtrl.TestCheckBox(CheckTriplet))
    {
        ticks = (ticks << 1) / 3;
    } // if
    if(CheckQuintuplet.Enabled && UiCtrl.TestCheckBox(CheckQuintuplet))
    {
        ticks = (ticks << 1) / 5;
    } // if
    if(CheckSeptuplet.Enabled && UiCtrl.TestCheckBox(CheckSeptuplet))
    {
        ticks = (ticks << 1) / 7;
    } // if
    return ticks;
} // NoteDuration


/// <summary>
/// Takes a 0..127 volume, shows it on the user scale in the slider and text box, and keeps it in
/// m_iVolNote127 for played notes.
/// </summary>
public void SetNoteVolume(int iVol127)
{
int iVol;
    bool save = m_fIgnoreEvents;
    // Events are ignored so setting the slider does not come back through
    // SliderVolume_ValueChanged into this method.
    m_fIgnoreEvents = true;
    m_iVolNote127 = iVol127;
    iVol = PageMgr.VolUserOfVol127(iVol127);
    TextVol.Text = Convert.ToString(iVol);
    UiCtrl.SetCtrlValue(SliderVolume, iVol);
    // The registry is written only when the value differs from the stored one.
    if(RegUtilAs.GetRegSettingLong(SZ_VolNoteDef, 64) != iVol127) // if user value, record it
    RegUtilAs.SetRegSettingLong(SZ_VolNoteDef, iVol127);
    m_fIgnoreEvents = save;
} // SetNoteVolume



// Update all user controls to reflect current state of music and environment.
//
public void UpdateControls()
{
// Refreshes time signature, staff style and key from the track at the cursor, then enables or
// clears the note modifiers for the current note kind; it does nothing while playing.
int numerator = 0;
int denominator = 0;
int key;
int dummy = 0;
bool fv12 = false;
int style;
int iTrackScore;
int posticks;
bool save = m_fIgnoreEvents;
Exception ex = null;

    if(RecPlay.IsPlaying())
    return;
    try
    {
        m_fIgnoreEvents = true;
        if(m_iTrack > 0)
        {
            iTrackScore = ((AsNative.ITracks)g.Tracks).Count();
            if(m_iTrack <= iTrackScore)
            {
                posticks = PosMgr.GetPosTicks();
                TrkUtil.TrackTimeSig1(m_trk, posticks, ref numerator, ref denominator, ref dummy, ref dummy, ref dummy, ref fv12);
                // fv12 is reused: here it carries a time-signature flag, which is folded into the
                // numerator as bit 0x40 before the combo is updated.
                if(fv12) numerator |= 0x00040;
                SeqMgr.UpdateTimeSig(ComboTimeSig, numerator, denominator);
                // A loop uses the track's single staff style; a song track uses the style in
                // effect at the cursor.
                if(IsEditingLoop())
                style = TrkUtil.TrackStaffStyle(m_iTrack);
                else
                style = TrkUtil.TrackStaffStyleAt1(m_trk, posticks);
                UiCtrl.SetListIndexOfItemData(ComboStyle, style);
                key = TrkUtil.TrackKey1(m_trk, posticks);
                CmdKeySig.Text = ChordUtil.NameOfKey(key);
            } // if > 0
        } // if

        UiCtrl.SetCheckBox(CheckInsertMode, RegUtilAs.TestRegBit(226) == false);
        // Kind 6 cannot be dotted, so the box is cleared and disabled.
        if(m_iNoteKind == 6)
            ClearCheckDotted();
        CheckDotted.Enabled = m_iNoteKind != 6;
        fv12 = true;
        // Tuplets are cleared and disabled for kinds 0 and 6 and for any kind at or past the
        // min-note item data; for example with item data 4, kinds 4 and up get no tuplets.
        if(m_iNoteKind == 0 || m_iNoteKind == 6
          || m_iNoteKind > UiCtrl.ItemDataOfSelectedIndex(ComboMinNote) - 1)
        {
            UiCtrl.SetCheckBox(CheckDuplet, false);
            UiCtrl.SetCheckBox(CheckTriplet, false);
            UiCtrl.SetCheckBox(CheckQuintuplet, false);
            UiCtrl.SetCheckBox(CheckSeptuplet, false);
            fv12 = false;
        } // if
        CheckDuplet.Enabled = fv12;
        CheckTriplet.Enabled = fv12;
        CheckQuintuplet.Enabled = fv12;
        CheckSeptuplet.Enabled = fv12;
        // Staccato is allowed only for kinds 2 through 4.
        if(m_iNoteKind >= 2 && m_iNoteKind <= 4)
        {
            CheckStaccato.Enabled = true;
        }
        else
        {
            UiCtrl.SetCheckBox(CheckStaccato, false);
            CheckStaccato.Enabled = false;
        }
        PictNoteKind.Invalidate();

        style = TrkUtil.TrackStaffStyle(m_iTrack);
        // Staff styles 25 and 26 disable the key signature button and hide the harmonize and
        // microphone buttons.
        switch(style)
        {
        case 25:
        case 26:
         fv12 = false;
         break;

        default:
        fv12 = true;
         break;
        } // switch
        CmdKeySig.Enabled = fv12;
        CmdHarmonize.Visible = fv12;
        CmdMicNote.Visible = fv12;
    }
    catch(Exception e)
    {
        ex = e;
        LogUtil.LogExceptionUlc(9825, ex);
    } // catch


    // Restored after the catch as well, so an exception logged above does not leave events
    // ignored.
    m_fIgnoreEvents = save;
} // UpdateControls



/// <summary>
/// The sample list is hidden when the song has none, and the button's tooltip then offers adding
/// samples instead of editing them.
/// </summary>
public void UpdateSamples()
{
    SampleMgr.FillSamples(ListSamples);
    ListSamples.Visible = ListSamples.Items.Count > 0;
    string sz;
    sz = (ListSamples.Visible) ? 
        "Edit this song's audio samples" : 
        "Add Audio Samples to this song so they can be inserted the same as notes or drum sounds";
    ToolTip1.SetToolTip(CmdSamples, sz);
} // UpdateSamples


// You're to call this function two ways
//
// UpdateTabs(FTAB_Initialized, FTAB_Initialized);
// UpdateTabs(FTAB_TooNarrowForNoteProps | FTAB_TooWideForNextNote, flagsTabs);

public void UpdateTabs(int maskChange, int maskValue)
{
// Merges the bits of maskValue selected by maskChange into m_maskTabs and rebuilds the tab pages
// only when the result differs from before.
int i;
int iNext;
bool fShowNextInTab;
int maskNew;
bool fRestore;

    fRestore = m_fIgnoreEvents;
    m_fIgnoreEvents = true;
    maskNew = m_maskTabs;
    int maskOld = maskNew;
    // = (old & ~extent_change) | (new_bits)
    maskNew = (maskOld & ~maskChange) | (maskChange & maskValue);
    m_maskTabs = maskNew;

    // Layout is suspended and events ignored while pages are cleared and re-added, so the
    // temporary selections made by clearing are not saved as the user's tab.
    if(maskOld != maskNew)
    {
        ts.SuspendLayout();


        // The stored full tab number is turned into a visible index i by subtracting one for each
        // hidden tab that comes before it.
        iNext = RegUtilAs.GetRegSettingLong(SZ_CompTI, TAB_NextNote);
        i = iNext;
        ts.Controls.Clear();
        if((maskNew & FTAB_TooWideForNextNote) == 0)
        fShowNextInTab = true;
        else fShowNextInTab = false;

        // Shuffle tabs if "Next Note" is included or excluded.
        ShowNextNoteControlsInTab(fShowNextInTab);
        // When Next Note is hidden, stored tab 0 stays 0 and any later tab moves down by one.
        if(fShowNextInTab)
        {
            ts.Controls.Add(tsNextNote);
        } // if
        else
        {
            // Selected ended up too high a number
            if(iNext >= TAB_NextNote)
            {
                if(iNext == TAB_NextNote)
             {
                    i = TAB_NextNote;
             }
                else i = iNext - 1;
            } // if
        } // if


        // Shuffle tabs if Properties are included or excluded.
        if((maskNew & (FTAB_ViewNoteProps | FTAB_TooNarrowForNoteProps)) == 0)
        {
            // thistab is the visible index Properties gets, 0 or 1; the panel is created only if
            // that tab is the one about to be selected.
            int thistab;
            if(fShowNextInTab == false) { thistab = TAB_NextNote; }
            else { thistab = TAB_NextNote + 1; }
            if(i == thistab)
            {
                ShowNotePropsInTab(true);
            } // if
            ts.Controls.Add(tsNoteProps);

        } // if
        else
        {
            // Selected ended up too high a number
            if(iNext >= TAB_NoteProps)
            {
                // With Properties hidden, stored tab 1 falls back to 0 and later tabs move down
                // one more; for stored tab 3 (Chord) with both hidden, i goes 3 to 2 to 1, and
                // visible page 1 is Chord.
                if(iNext == TAB_NoteProps)
                    i = TAB_NextNote;
                else i = i - 1;
            } // if
            ShowNotePropsInTab(false);
        } // if

        ts.Controls.Add(tsDecor);
        ts.Controls.Add(tsChord);
        ts.Controls.Add(tsSamples);

        // Events are accepted again before the selection is set, so ts_SelectedIndexChanged
        // records the tab and creates the Properties panel if that tab is selected.
        m_fIgnoreEvents = fRestore;
        ts.SelectedIndex = i;
        ts.ResumeLayout(false);
        ts.PerformLayout();
        ts.Refresh();
    } // if
    m_fIgnoreEvents = fRestore;
} // UpdateTabs


/// <summary>
/// Stores the Chord tab as selected; clearing m_maskTabs to 0 makes the following UpdateTabs see a
/// change and rebuild, though it also drops the width bits until the next Resized call.
/// </summary>
public void ScriptChordIns(int iNote, int iKind)
{
    if(RegUtilAs.GetRegSettingLong(SZ_CompTI, TAB_Chord) != TAB_Chord)
    {
        RegUtilAs.SetRegSettingLong(SZ_CompTI, TAB_Chord);
        m_maskTabs = 0;
        UpdateTabs(FTAB_Initialized, FTAB_Initialized);
    } // if
    if(m_pChordBuilder != null)
        m_pChordBuilder.ScriptChordIns(iNote, iKind);
} // ScriptChordIns



#endregion toolStaff
#region staff

// The iVol127 is 0..127, but if it is negative, then iterate it by 1=slight,
// 2=ten percent, or 3=fifty percent.
//
private static void StaffChangeNoteVolOverRange(int iVol127)
{
    // Applies a volume to the staff's selected range through IterateOverRange; used by the slider
    // on mouse-up and by shortcuts 42 and 43.
    m_pformTrkStaff.IterateOverRange(iVol127, -1, "Note volume", false);
} // StaffChangeNoteVolOverRange

/// <summary>
/// Positions 3 and 4 transpose the selection up or down one semitone, passing 5 without Shift and 4
/// with it; with Ctrl held or the staff's edit form hidden they do nothing; any other position
/// extends the selection by key.
/// </summary>
private static void Reposition(int iPosition, int iShiftAltCtrl)
{
int semi;
int cIterate;
ViewStaff vs;

    vs = m_pformTrkStaff.ViewMain();
    if(vs == null) return;
    switch(iPosition)
    {
    case 3:
    case 4:
     if((iShiftAltCtrl & (int)KMASK.Ctrl) == 0
      && TrkStaff.IsEditFormVisible())
     {
         MyCaptureUndo("Change pitch");
         semi = (iPosition == 4) ? -1 : 1;
         cIterate = ((iShiftAltCtrl & (int)KMASK.Shift) == 0)
          ? 5
          : 4;
         m_pformTrkStaff.DelayScroll();
         m_pformTrkStaff.TransposeSelection(semi, cIterate);
         g.Core.FileContentChanged();
         m_pformTrkStaff.ResumeScroll();
     } break;

    default:
     vs.SelectionExtendKeys(iPosition, iShiftAltCtrl);
     break;
    }  // switch
} //Reposition

#endregion staff
#region editplaybk



/// <summary>
/// Loads the verse for the current track, tick and line into the text box with events ignored, so
/// TextLyric_TextChanged does not flag it as a user change.
/// </summary>
private void UpdateTextLyric()
{
string str;
bool fIgnoreEventsSav = m_fIgnoreEvents;

    m_fIgnoreEvents = true;
    str = m_pformTrkStaff.GetLyricVerse(m_iTrack, m_ticksLyric, m_iLineLyric);
    // A verse starting with \r\n is shown without those two characters.
    if(str.IndexOf('\r') == 0
      && str.IndexOf('\n') == 1)
    str = AsBase.StrUtl.Skip(str, 2); // \r\n isn't shown
    TextLyric.Text = str;
    m_fLyricChanged = false;
    m_fIgnoreEvents = fIgnoreEventsSav;
} // UpdateTextLyric



/// <summary>
/// Writes the typed lyric to the staff at m_ticksLyric on line m_iLineLyric, with an undo step; a
/// change is dropped when m_iTrack is not a valid song track.
/// </summary>
private static void LyricFlush()
{
string str;

    if(!((m_iTrack >= 1) && (m_iTrack <= ((AsNative.ITracks)g.Tracks).Count())))
        m_fLyricChanged = false;
    if(m_fLyricChanged)
    {
        MyCaptureUndo("Lyrics");
        str = m_strTextLyricLastChange;
        // Truncate of leading \r\n characters
        if(str.Length > 2)
        {
            // Leading \r\n pairs are removed while more than two characters remain: "\r\n\r\nla"
            // becomes "\r\nla" and then "la"; a string that is exactly "\r\n" is kept.
            while(true)
            {
                if(str.Substring(0, 2) != "\r\n")
                break;
                str = str.Substring(2);
                if(str.Length <= 2)
                break;
            } // while
        } // if

        m_pformTrkStaff.SetLyricVerse(m_ticksLyric, m_iLineLyric, str);

        PageMgr.InvalidateWinIfVisible1(m_pformTrkStaff);
        m_fLyricChanged = false;
    } // if
} // LyricFlush



/// <summary>
/// Inserts a rest of ticksDuration at ticksPos and moves the cursor to its end; when fInsert is
/// false no time is shifted and the cursor just moves past the span.
/// </summary>
private static void InsertRestAt(int ticksPos, int ticksDuration, bool fInsert)
{
int ticksEndRest;
int ticksDur;

    ticksEndRest = ticksPos + ticksDuration;
    if(fInsert)
    InsertTimeAtCurPos(ticksPos, ticksDuration);

    ticksDur = TrkUtil.TrackDur1(m_trk);
    // A rest that ends after the track extends the track's end-of-track rest to the rest's end.
    if(ticksEndRest > ticksDur)
    {
        TrkUtil.InsertEndOfRest1(m_trk, ticksEndRest, true);
        g.Core.FileContentChanged();
    } // if

    if(m_iTrack > 0)
    TrkUtil.DeleteExtraEndOfRests(m_trk);

    // The cursor moves to the rest's end so repeated calls place rests one after another.
    PosMgr.SetPosTicks(ticksEndRest);

    if(fInsert)
    g.Core.FileContentChanged();
} // InsertRestAt

/// <summary>
/// Inserts cRests rests of the next-note length at the cursor with one undo step; nothing happens
/// while playing or recording or when PageMgr warns that the score is locked.
/// </summary>
private void InsertRests(int cRests)
{
int ticks;
int ticksPer;

    if(RecPlay.IsPlayingOrRecording())
    { return; }

    if(PageMgr.WarnLockedScore())
    return;

    MyCaptureUndo("Insert rest");
    ticks = PosMgr.GetPosTicks();
    // Without swing several rests go in as one span: three eighth rests at 480 ticks per quarter
    // insert 3 * 240 = 720 ticks at once.
    if(m_fSwing8thNotes == false && cRests != 1)
    {
        InsertRestAt(ticks, NoteDuration(-1) * cRests, true);
    } // if
    else
    {
        // With swing, or for a single rest, each rest's length is computed at its own position so
        // swung eighths alternate; a count below 1 inserts nothing.
        if((1 <= cRests))
        {
            int cLeft = cRests;
            while(true)
            {
                ticksPer = NoteDuration(ticks);
                InsertRestAt(ticks, ticksPer, true);
                ticks = ticksPer + ticks;
                cLeft--;
                if(cLeft == 0) break;
            } // while
        } // if
    } // if
} // InsertRests

#endregion



// This is called via the constructor to initialize after
// the objects are constructed.
//
private void AfterConstructed()
{
int iLine;
int v;
int listIndex;
int t;
Color clr;

    // Starting from 0 lets the first UpdateTabs call in ShowHide see a change.
    m_maskTabs = 0;

    // Propagate the parent form's color to children that may have matching background.
    // Trick: Make this the same color as the control strip, So that the editor has
    // a more-or-less consistent appearance.
    clr = g.Core.BackColor;
    this.BackColor = clr;
    ts.BackColor = clr;
    tsNextNote.BackColor = clr;
    tsNoteProps.BackColor = clr;
    tsDecor.BackColor = clr;
    tsChord.BackColor = clr;
    tsSamples.BackColor = clr;
    TextVol.BackColor = clr;
    ListSamples.BackColor = clr;

    ToolTip1.ShowAlways = true;
    m_pChordBuilder = null;
    m_chordPrev.NullChord();

    PictDecor.BackColor = Color.Silver;
    PictNoteKind.BackColor = Color.Silver;


    // Takes the staff form that is active now; ShowHide takes it again on each show.
    m_pformTrkStaff = TrkStaff.Active();
    PageMgr.DefaultCtlProperties(SliderVolume, 0);

    // Palette cell (row by row) to decor index.
    m_mpIxydecorToIdecor = new sbyte[] {
        0, 1, 31, 19, 17, 18, -2, -3, -1,
        12, 13, 29, 30, 3, 4, 33, 5, 35,
        6, 7, 8, 9, 10, 11, 16, 32, 36,
        20, 21, 22, 23, 24, 25, 26, 27, 28,
        0 };

    // The palette table built above has 37 entries, 9 per row for 4 rows and one more; negative
    // entries are the SpecialDecor values and -1 leaves its cell empty and not draggable.
    CmdMicNote.Image = ImgUtil.ImageRsrcOfStr("MicNote");
    LocalizeGen.LocalizeForm(this);
    m_rgVoiceLowNote = new int[6];
    m_rgVoiceHighNote = new int[6];
    m_iNoteKind = 2;
    m_fIgnoreEvents = true;

    ChordUtil.FillMinNoteCombo(ComboMinNote);
    // Set the item data to the zoom percentages
    ComboZoom.Items.Clear();
    // Item data holds the zoom percent, which ComboZoom_SelectedIndexChanged compares with
    // m_iZoomPrev and passes on as a factor.
    UiCtrl.CtrlAddItem(ComboZoom, "Zoom 50%", 50);
    UiCtrl.CtrlAddItem(ComboZoom, "Zoom 75%", 75);
    UiCtrl.CtrlAddItem(ComboZoom, "Zoom 100%", 100);
    UiCtrl.CtrlAddItem(ComboZoom, "Zoom 150%", 150);
    UiCtrl.CtrlAddItem(ComboZoom, "Zoom 200%", 200);
    // Events are still ignored here, so the stored zoom is selected without being written back.
    m_iZoomPrev = (short)RegUtilAs.GetRegSettingLong(SZ_CompZ, 100);
    UiCtrl.SetListIndexOfItemData(ComboZoom, m_iZoomPrev);

    // Grid item data: 0 for no grid, 1..6 for half through 64th notes on the first pass, then
    // 15..19 for half through 32nd triplets on the second, with no 64th triplet.
    UiCtrl.CtrlAddItem(ComboGrid, "-- no grid --", 0);
    string sz = " notes";
    listIndex = 0;
    t = 0;
    do
    {
        UiCtrl.CtrlAddItem(ComboGrid, "Half" + sz, listIndex + 1);
        UiCtrl.CtrlAddItem(ComboGrid, "quarter" + sz, listIndex + 2);
        UiCtrl.CtrlAddItem(ComboGrid, "8th" + sz, listIndex + 3);
        UiCtrl.CtrlAddItem(ComboGrid, "16th" + sz, listIndex + 4);
        UiCtrl.CtrlAddItem(ComboGrid, "32nd" + sz, listIndex + 5);
        // Staff grid has limited resolution.  E.g. 64th triplet would be 24 ppq.
        if(t == 0)
        UiCtrl.CtrlAddItem(ComboGrid, "64th" + sz, listIndex + 6);
        sz = " triplets";
        listIndex = 14;
        t++;
    } while(t <= 1);

    // Default ranges for individual notes, if harmonizer decides not to use (default) range
    for ( v = 0; v <= 3;  v++)
    {
    int iDefL;
    int iDefH;

        // Default voice ranges are 40..64, 48..72, 52..76 and 60..84 for voices 0..3, each
        // replaced by a stored registry value when present.
        if(v == 0)
        {
            iDefL = 40;
            iDefH = 64;
        } // if
        else if(v == 1)
        {
            iDefL = 48;
            iDefH = 72;
        } // if
        else if(v == 2)
        {
            iDefL = 52;
            iDefH = 76;
        } // if
        else
        {
            iDefL = 60;
            iDefH = 84;
        } // if

        // v : 0..3
        m_rgVoiceLowNote[v] = RegUtilAs.GetRegSettingLong(SZ_VLN + Convert.ToString(v), iDefL);
        m_rgVoiceHighNote[v] = RegUtilAs.GetRegSettingLong(SZ_VHN + Convert.ToString(v), iDefH);
    } // v

    // Don't try to harmonize with this
    for ( v = 4;  v <= 5;  v++)
    {
        // Voices 4 and 5 get -1 for both limits and are never saved to the registry.
        m_rgVoiceLowNote[v] = -1;
        m_rgVoiceHighNote[v] = -1;
    } // v

    UiCtrl.SetListIndexOfItemData(ComboGrid, RegUtilAs.GetRegSettingLong(SZ_Grid, 0));
    SynthMgr.FillStyleCombo(ComboStyle);
    PageMgr.CheckCursor(CheckDotted);
    PageMgr.CheckCursor(CheckDuplet);
    PageMgr.CheckCursor(CheckTriplet);
    PageMgr.CheckCursor(CheckQuintuplet);
    PageMgr.CheckCursor(CheckSeptuplet);
    PageMgr.CheckCursor(CheckLockScore);
    PageMgr.CheckCursor(CheckInsertMode);
    PageMgr.CheckCursor(CheckStaccato);

    // Allocate strings for lyric combo contents
    ComboLyricLine.Items.Clear();
    // Index 0 means hidden lyrics and index n means line n - 1, which is why SetLyricLine selects
    // line + 1.
    ComboLyricLine.Items.Add("hide lyrics");
    for ( iLine = 1;  iLine <= 8;  iLine++)
    {
        ComboLyricLine.Items.Add("Lyrics line " + Convert.ToString(iLine));
    } // for

    // The slider maximum must be set before SetNoteVolume so the stored volume is not limited by
    // the designer maximum of 100.
    SliderVolume.Maximum = PageMgr.VolUserOfVol127(127);
    SetNoteVolume(RegUtilAs.GetRegSettingLong(SZ_VolNoteDef, 64));

    // Events are turned on before the next two calls so the lyric line and min-note handlers do
    // their full work.
    m_fIgnoreEvents = false;

    // Force update of cycle lyrics
    listIndex = -1;
    if(RegUtilAs.TestRegBit(218) == false)
    listIndex = ~ listIndex;
    SetLyricLine(listIndex);
    // Called directly to apply the current min-note setting to the staff and note kind once at
    // start-up.
    ComboMinNote_SelectedIndexChanged(null, null);
    TextLyric.ImeMode = ImeMode.On;
} // AfterConstructed


/// <summary>
/// Showing scales the tab headers and creates a new chord builder in the Chord tab; hiding tears
/// down the chord builder and the properties panel, so both are created again on the next show.
/// </summary>
private void ShowTs(bool fShow)
{
    if(fShow) 
    {
        this.ts.ItemSize = new System.Drawing.Size(MDI.ScaleY(18),MDI.ScaleX(70));
        m_pChordBuilder = new ChordBuilder();
        tsChord.Controls.Add(m_pChordBuilder);
        m_pChordBuilder.SetTrackOrLoop(m_iTrack);
        m_pChordBuilder.ShowHideInContainer(2, tsChord);
        m_pChordBuilder.ScaleForMdiFontAutoscale();
    }
    else
    {
        if(m_pChordBuilder != null)
        {
            m_pChordBuilder.ShowHideInContainer(64, tsChord);
            tsChord.Controls.Remove(m_pChordBuilder);
            m_pChordBuilder = null;
        } // if builder
        ShowNotePropsInTab(false);
    } // if else
} // ShowTs

// Returns true if the control limit had to change.
//
private bool WarningIfBadTicksPerQNote1()
{
// Builds a note code from the kind plus 7 for dotted, 14 for triplet, 20 for quintuplet or 26 for
// septuplet, taking only the first checked one in that order; duplet adds nothing.
int inote;

    inote = m_iNoteKind;
    if(CheckDotted.Checked)
    inote += 7;
    else if(CheckTriplet.Checked)
    inote += 14;
    else if(CheckQuintuplet.Checked)
    inote += 20;
    else if(CheckSeptuplet. Checked)
    inote += 26;
    return PageMgr.WarningIfBadTicksPerQNote(inote, m_iTrack);
} // WarningIfBadTicksPerQNote1


/// <summary>
/// Commits any typed lyric, switches to line iLineLyricNew (-1 hides lyrics), selects the matching
/// combo entry and reloads the text box.
/// </summary>
private void SetLyricLine(int iLineLyricNew)
{
bool f;
bool fChanged;

    LyricFlush(); // save in edited looop
    if(m_fLyricChanged) // save in edited staff
    {
        m_pformTrkStaff.SetLyricVerse(m_ticksLyric, m_iLineLyric, m_strTextLyricLastChange);
        m_fLyricChanged = false;
    }
    // fChanged is true only when lyrics switch between hidden and shown, for example -1 to 0, not
    // 0 to 3.
    f = (m_iLineLyric < 0);
    fChanged = (f != (iLineLyricNew < 0));
    m_iLineLyric = iLineLyricNew;
    m_fIgnoreEvents = true;
    // Events are ignored so selecting the entry does not call back into this method.
    ComboLyricLine.SelectedIndex = m_iLineLyric + 1;
    m_fIgnoreEvents = false;
    // Registry bit 218 records whether lyrics are hidden, which AfterConstructed reads.
    RegUtilAs.SetRegBitTo(218, (iLineLyricNew < 0));
    UpdateTextLyric();
    PageMgr.InvalidateWinIfVisible1(m_pformTrkStaff);
    // The forms are laid out again only when lyrics appear or disappear.
    if(fChanged) MDI.LayoutForms();
} // SetLyricLine



/// <summary>
/// Sizes the palette to exactly 9 cells of 30 pixels by 4 rows of 24, 270 by 96, and repaints it.
/// </summary>
private void DecorPaletteInit()
{
    PictDecor.Size = new Size(DECOR_PICT_COLS * 30, DECOR_PICT_ROWS * 24);
    PictDecor.Visible = true;
    PictDecor.Refresh();
} // DecorPaletteInit





/// <summary>
/// Repaints the note palette only when the box was checked, since the dots drawn there follow it.
/// </summary>
private void ClearCheckDotted()
{
    if(UiCtrl.TestCheckBox(CheckDotted))
    {
        UiCtrl.SetCheckBox(CheckDotted, false);
        PictNoteKind.Invalidate();
    } // if
} // ClearCheckDotted



// Palette cell index of a point in the decor palette.
//
private int IxyDecor(int x, int y)
{
// Returns the palette cell under a point: x = 95, y = 50 gives column 3 and row 2, so cell 2 * 9 +
// 3 = 21; columns are kept in 0..8 and rows at most 3.
int i;

    i = x / 30;
    y = y / 24;
    if(i < 0) i = 0;
    else if(i >= DECOR_PICT_COLS){ i = DECOR_PICT_COLS - 1; }
    if(y >= DECOR_PICT_ROWS) { y = DECOR_PICT_ROWS - 1; }

    return y* DECOR_PICT_COLS + i;
} // IxyDecor




/// <summary>
/// The properties panel is created once when shown and disposed of on hide; the staff is repainted
/// after it appears.
/// </summary>
private void ShowNotePropsInTab(bool fShowInTab)
{
    if(fShowInTab)
    {
        if(m_pNoteProps == null)
        {
            m_pNoteProps = new NoteProps();
            tsNoteProps.Controls.Add(m_pNoteProps);
            m_pNoteProps.SetTrackOrLoop(m_iTrack);
            m_pNoteProps.LayoutEditForm(0, tsNoteProps.ClientSize, false);
            m_pNoteProps.ShowHideInContainer(2, tsNoteProps, true);
            PageMgr.InvalidateWinIfVisible1(m_pformTrkStaff);
        } // if
    }
    else
    {
        if(m_pNoteProps != null)
        {
            m_pNoteProps.ShowHideInContainer(64, tsNoteProps, true);
            tsNoteProps.Controls.Remove(m_pNoteProps);
            m_pNoteProps = null;
        } // if
    } // if
} // ShowNotePropsInTab


/// <summary>
/// In the tab the strip starts at 330 and the controls sit at their own offsets; out of it the
/// strip moves to 580 and the controls sit on the form 325 pixels further right, all scaled.
/// </summary>
private void ShowNextNoteControlsInTab(bool fShowInTab)
{
int cx;
    cx = 330;
    if(!fShowInTab) cx = 580;
    ts.Location = MDI.ScalePoint(cx, 0);
    SetNextNoteContainer(PictNoteKind, fShowInTab, 5, 5, 140, 37);
    SetNextNoteContainer(LabelDragPrompt, fShowInTab, 5, 45, 146, 32);
    SetNextNoteContainer(CmdInsertRest, fShowInTab, 5, 77, 78, 21);
    SetNextNoteContainer(CmdInsertRests, fShowInTab, 83, 77, 24, 21);
    SetNextNoteContainer(CmdMicNote, fShowInTab, 109, 77, 37, 21);
    SetNextNoteContainer(CheckDotted, fShowInTab, 167, 5, 85, 17);
    SetNextNoteContainer(CheckDuplet, fShowInTab, 167, 22, 85, 17);
    SetNextNoteContainer(CheckTriplet, fShowInTab, 167, 39, 85, 17);
    SetNextNoteContainer(CheckQuintuplet, fShowInTab, 167, 56, 85, 17);
    SetNextNoteContainer(CheckSeptuplet, fShowInTab, 167, 73, 85, 17);
    SetNextNoteContainer(CheckStaccato, fShowInTab, 167, 90, 85, 17);
} // ShowNextNoteControlsInTab

/// <summary>
/// Moves one control between the Next Note page and the form, removing it from the other container
/// first so it has only one parent.
/// </summary>
private void SetNextNoteContainer(Control ctrl, bool fShowInTab, int x, int y, int width, int height)
{
    ctrl.Size = MDI.ScaleSize(width, height);
    if(fShowInTab)
    {
        Controls.Remove(ctrl);
        ctrl.Location = MDI.ScalePoint(x, y);
        tsNextNote.Controls.Add(ctrl);
    }
    else
    {
        tsNextNote.Controls.Remove(ctrl);
        ctrl.Location = MDI.ScalePoint(x + 325, y);
        Controls.Add(ctrl);
    } // if
} // SetNextNoteContainer


/// <summary>
/// Draws seven 20 pixel cells, for kinds 0..6, highlighting the current kind; kind 0 uses the
/// whole-note image and kind k the image WholeNote + 2k - 1, with a dot beside each when Dotted is
/// on.
/// </summary>
private void PictNoteKind_Paint(object sender, PaintEventArgs epaint)
{
Graphics gr = epaint.Graphics;
int iKind;
int xLeft;
int xRight;
int x;
int y;
int img;
int xDot;
bool fDotted = UiCtrl.TestCheckBox(CheckDotted);

    // xRight runs 19, 39, ... 139, giving seven cells whose left edges are 0, 20, ... 120.
    for(iKind = 0, xRight = 19; xRight <= 139; iKind++, xRight += 20)
    {
        xLeft = xRight - 19;
        if(m_iNoteKind == iKind)
            UiDraw.RectFill3D(gr, xLeft, 0, xRight, 36, Brushes.White, false, 1);
        else
            UiDraw.RectFrame3D(gr, xLeft, 0, xRight, 36, Pens.White, Pens.Gray);
        x = xLeft + (fDotted ? 3 : 5);
        y = 28;
        img = IMGF.WholeNote;
        if(iKind > 0)
        {
            img = iKind * 2 + img - 1;
            x = x + 1;
            y = 30;
            if(iKind > 2)
                x = x - 3;
        } // if
        ImgUtil.ImageDraw(gr, img, x, y, 1f);
        // The dot goes 4 pixels left of the cell edge for kinds 0..2 and 7 for the rest.
        if(fDotted)
        {
            xDot = (iKind <= 2) ? xRight - 4 : xRight - 7;
            ImgUtil.ImageDraw(gr, IMGF.Dot, xDot, (y + 6) * 6 / 7 - 1, 1f);
        } // if
    } // for
} // PictNoteKind_Paint


/// <summary>
/// The dialog edits the harmonizer flags and voice ranges in place; the Another button is hidden
/// afterwards.
/// </summary>
private void CmdHarmonize_Click(object sender, EventArgs e)
{
    DlgHarmonize dlg = new DlgHarmonize();
    MDI.SetTopLeftWithinMDI(dlg, CmdHarmonize);
    dlg.ShowDlg(ref m_flagsHarmonize, ref m_rgVoiceLowNote, ref m_rgVoiceHighNote);
    ShowHideHarmonizeAnother(false);
    // Flag bit 8 colors both harmonize buttons cyan; otherwise they go back to the visual-style
    // button color.
    if((m_flagsHarmonize & 8) != 0)
    {
        CmdHarmonize.BackColor = Color.Cyan;
        CmdTryAnother.BackColor = Color.Cyan;
    }
    else
    {
        CmdHarmonize.BackColor = SystemColors.ButtonFace;
        CmdHarmonize.UseVisualStyleBackColor = true;
        CmdTryAnother.BackColor = SystemColors.ButtonFace;
        CmdTryAnother.UseVisualStyleBackColor = true;
    } // if
} // CmdHarmonize_Click


/// <summary>
/// Inserts the last harmonized note again at its old tick with bit 4 set for this one call, and
/// keeps UpdatePosition from hiding the Another button meanwhile.
/// </summary>
private void CmdTryAnother_Click(object sender, EventArgs e)
{
    m_fTryAnotherActive = true;
    MDI.DoEditMenu(0);
    MyCaptureUndo("Harmonize");
    m_flagsHarmonize = (short)(m_flagsHarmonize | 4);
    InsertNoteOrChord(m_iNoteHarmPrev, m_ticksHarmPrev, 1);
    m_flagsHarmonize = (short)(m_flagsHarmonize & ~4);
    m_fTryAnotherActive = false;
} // CmdTryAnother_Click


/// <summary>
/// Converts the combo index to a line number, so index 0 becomes -1 (hidden).
/// </summary>
private void ComboLyricLine_SelectedIndexChanged(object sender, EventArgs e)
{
    if(!m_fIgnoreEvents)
        SetLyricLine(ComboLyricLine.SelectedIndex - 1);
} // ComboLyricLine_SelectedIndexChanged


/// <summary>
/// Checking Dotted clears every tuplet box and lets PageMgr warn about the resolution; unchecking
/// only repaints.
/// </summary>
private void CheckDotted_Click(object sender, EventArgs e)
{
    if(UiCtrl.TestCheckBox(CheckDotted))
    {
        UiCtrl.SetCheckBox(CheckDuplet, false);
        UiCtrl.SetCheckBox(CheckTriplet, false);
        UiCtrl.SetCheckBox(CheckQuintuplet, false);
        UiCtrl.SetCheckBox(CheckSeptuplet, false);
        WarningIfBadTicksPerQNote1();
    } // if
    PictNoteKind.Invalidate();
} // CheckDotted_Click


/// <summary>
/// Reads the lyrics font (font slot 3), shows the font dialog, and only when the user confirms
/// saves it and lays out the staff and forms again.
/// </summary>
private void CmdLyricsFont_Click(object sender, EventArgs e)
{
    IAddins.IFontAttrs attrs = null;
    RegUtilAs1.GetRegFontAttrs(3, ref attrs);
    if(attrs.ShowFontDialog())
    {
        RegUtilAs1.SetRegFontAttrs(3, attrs);
        m_pformTrkStaff.SetViewExtent(false);
        MDI.LayoutForms();
    } // if
} // CmdLyricsFont_Click


/// <summary>
/// Keeps only the first line of the text, without leading line breaks, in m_strTextLyricLastChange,
/// and flags a change only for user edits that differ from it.
/// </summary>
private void TextLyric_TextChanged(object sender, EventArgs e)
{
string str;
int i;

    if(m_strTextLyricLastChange == null)
        m_strTextLyricLastChange = "";
    str = TextLyric.Text;
    // Skip leading line breaks
    while(str.IndexOf('\r') == 0 || str.IndexOf('\n') == 0)
        str = AsBase.StrUtl.Skip(str, 1);
    i = str.IndexOf('\r');
    if(i >= 0)
        str = str.Substring(0, i);
    // Text set by UpdateTextLyric runs with events ignored, so loading a verse never counts as an
    // edit.
    if(!m_fIgnoreEvents && str != m_strTextLyricLastChange)
        m_fLyricChanged = true;
    m_strTextLyricLastChange = str;
} // TextLyric_TextChanged


/// <summary>
/// Leaving the box commits the lyric, just as Enter does.
/// </summary>
private void TextLyric_LostFocus(object sender, EventArgs e)
{
    LyricFlush();
} // TextLyric_LostFocus


/// <summary>
/// Checking Duplet clears the other tuplets and Dotted; if PageMgr reports that the resulting note
/// is too fine for the track, Duplet is unchecked again. The Triplet, Quintuplet and Septuplet
/// handlers below follow the same pattern.
/// </summary>
private void CheckDuplet_Click(object sender, EventArgs e)
{
    if(UiCtrl.TestCheckBox(CheckDuplet))
    {
        UiCtrl.SetCheckBox(CheckTriplet, false);
        UiCtrl.SetCheckBox(CheckQuintuplet, false);
        UiCtrl.SetCheckBox(CheckSeptuplet, false);
        ClearCheckDotted();
        if(WarningIfBadTicksPerQNote1())
            UiCtrl.SetCheckBox(CheckDuplet, false);
    } // if
} // CheckDuplet_Click


private void CheckTriplet_Click(object sender, EventArgs e)
{
    if(UiCtrl.TestCheckBox(CheckTriplet))
    {
        UiCtrl.SetCheckBox(CheckDuplet, false);
        UiCtrl.SetCheckBox(CheckQuintuplet, false);
        UiCtrl.SetCheckBox(CheckSeptuplet, false);
        ClearCheckDotted();
        if(WarningIfBadTicksPerQNote1())
            UiCtrl.SetCheckBox(CheckTriplet, false);
    } // if
} // CheckTriplet_Click


private void CheckQuintuplet_Click(object sender, EventArgs e)
{
    if(UiCtrl.TestCheckBox(CheckQuintuplet))
    {
        UiCtrl.SetCheckBox(CheckDuplet, false);
        UiCtrl.SetCheckBox(CheckTriplet, false);
        UiCtrl.SetCheckBox(CheckSeptuplet, false);
        ClearCheckDotted();
        if(WarningIfBadTicksPerQNote1())
            UiCtrl.SetCheckBox(CheckQuintuplet, false);
    } // if
} // CheckQuintuplet_Click


private void CheckSeptuplet_Click(object sender, EventArgs e)
{
    if(UiCtrl.TestCheckBox(CheckSeptuplet))
    {
        UiCtrl.SetCheckBox(CheckDuplet, false);
        UiCtrl.SetCheckBox(CheckTriplet, false);
        UiCtrl.SetCheckBox(CheckQuintuplet, false);
        ClearCheckDotted();
        if(WarningIfBadTicksPerQNote1())
            UiCtrl.SetCheckBox(CheckSeptuplet, false);
    } // if
} // CheckSeptuplet_Click


/// <summary>
/// The staff gets the grid even while events are ignored, so start-up selections reach it; only
/// user changes are stored.
/// </summary>
private void ComboGrid_SelectedIndexChanged(object sender, EventArgs e)
{
    int iGrid = UiCtrl.ItemDataOfSelectedIndex(ComboGrid);
    m_pformTrkStaff.SetGrid(iGrid);
    if(!m_fIgnoreEvents)
        RegUtilAs.SetRegSettingLong(SZ_Grid, iGrid);
} // ComboGrid_SelectedIndexChanged


/// <summary>
/// Registry bit 226 is stored as the opposite of the box: set means Insert Mode off.
/// </summary>
private void CheckInsertMode_Click(object sender, EventArgs e)
{
    LogUtil1.LogControlClick(CheckInsertMode);
    RegUtilAs.SetRegBitTo(226, UiCtrl.TestCheckBox(CheckInsertMode) == false);
} // CheckInsertMode_Click


private void CmdInsertRest_Click(object sender, EventArgs e)
{
    LogUtil1.LogControlClick(CmdInsertRest);
    InsertRests(1);
} // CmdInsertRest_Click


/// <summary>
/// Registry bit 118 follows the box only for user clicks; ShowHide sets the box from it.
/// </summary>
private void CheckLockScore_Click(object sender, EventArgs e)
{
    if(!m_fIgnoreEvents)
        RegUtilAs.SetRegBitTo(118, UiCtrl.TestCheckBox(CheckLockScore));
} // CheckLockScore_Click


/// <summary>
/// Listens to the microphone once and inserts the detected pitch at the cursor with harmonizing on;
/// the microphone is closed on every path after the audio-input check.
/// </summary>
private void CmdMicNote_Click(object sender, EventArgs e)
{
    if(Wvm.WarnIfNoAudioIn(false))
        return;
    if(Wvm.MicrophoneOpen())
    {
        try
        {
            int freq = Wvm.MicrophoneListenToPitch(1000);
            // Readings below 10 insert nothing; others are converted to a note and raised by 12.
            if(freq >= 10)
            {
                MyCaptureUndo("Insert note");
                InsertNoteOrChord(SeqMgr.NoteOfFreq(freq) + 12, PosMgr.GetPosTicks(), 1);
            } // if
        }
        catch(Exception ex)
        {
            LogUtil.LogExceptionUlc(3275, ex);
        } // catch
    } // if
    Wvm.MicrophoneClose();
} // CmdMicNote_Click


/// <summary>
/// Applies a new smallest displayed note: a rejected value puts the combo back to the stored one,
/// the value is stored and sent to the staff, and the note kind is limited to it.
/// </summary>
private void ComboMinNote_SelectedIndexChanged(object sender, EventArgs e)
{
int nlenMin;

    LogUtil1.LogControlClick(ComboMinNote);
    if(m_fIgnoreEvents)
        return;
    nlenMin = UiCtrl.ItemDataOfSelectedIndex(ComboMinNote);
    if(PageMgr.WarningIfBadTicksPerQNote(nlenMin, m_iTrack))
    {
        UpdateNlenMinNote();
        nlenMin = Quantize.GetRegNlenMinNote();
    } // if
    m_fIgnoreEvents = true;
    Quantize.SetRegNlenMinNote(nlenMin);
    m_fIgnoreEvents = false;
    m_pformTrkStaff.SetNlenMinNote(nlenMin);
    // For example a min-note value of 4 with note kind 5 lowers the kind to 4.
    if(m_iNoteKind > nlenMin)
        m_iNoteKind = nlenMin;
    UpdateControls();
} // ComboMinNote_SelectedIndexChanged


/// <summary>
/// Picks a note kind from the click position and starts a possible drag; the kind is put back if
/// the resolution check warns.
/// </summary>
private void PictNoteKind_MouseDown(object sender, MouseEventArgs e)
{
int iNoteKindPrev;

    if(e.Button != MouseButtons.Left)
        return;
    iNoteKindPrev = m_iNoteKind;
    // Cells are hit-tested 19 pixels apart after a 2 pixel offset: x = 45 gives (45 - 2) / 19 = 2;
    // results are limited to 0..6.
    m_iNoteKind = (e.X - 2) / 19;
    if(m_iNoteKind < 0) m_iNoteKind = 0;
    if(m_iNoteKind > 6) m_iNoteKind = 6;
    if(WarningIfBadTicksPerQNote1())
        m_iNoteKind = iNoteKindPrev;
    // If the combo index plus 2 is below the new kind, the combo is moved to kind - 2 so the
    // chosen note can be shown.
    if(ComboMinNote.SelectedIndex + 2 < m_iNoteKind)
        UiCtrl.SetCtrlListIndex(ComboMinNote, m_iNoteKind - 2);
    UpdateControls();
    PageMgr.DragDropSrc_MouseDown(e);
} // PictNoteKind_MouseDown


/// <summary>
/// Drags notes only when the staff has no percussion map; the payload is "flags,duration,-1".
/// </summary>
private void PictNoteKind_MouseMove(object sender, MouseEventArgs e)
{
int flags;
ViewStaff vs;

    if(e.Button != MouseButtons.Left)
        return;
    vs = m_pformTrkStaff.ViewMain();
    if(vs == null || !vs.HasPercMap())
    {
        PictureBox pict = (PictureBox)sender;
        // Flags start at 1, staccato makes 9, and triplet, quintuplet and septuplet add 16, 32 and
        // 64; a staccato triplet quarter at 480 ticks per quarter gives "25,320,-1".
        flags = 1;
        if(UiCtrl.TestCheckBox(CheckStaccato))
            flags = 9;
        if(UiCtrl.TestCheckBox(CheckTriplet))
            flags |= 16;
        if(UiCtrl.TestCheckBox(CheckQuintuplet))
            flags |= 32;
        if(UiCtrl.TestCheckBox(CheckSeptuplet))
            flags |= 64;
        string sz = Convert.ToString(flags) + "," + Convert.ToString(NoteDuration(-1)) + ",-1";
        PageMgr.DragDropSrc_MouseMove(pict, e, sz);
    } // if
} // PictNoteKind_MouseMove


private void PictNoteKind_MouseUp(object sender, MouseEventArgs e)
{
    PageMgr.DragDropSrc_MouseUp();
}

/// <summary>
/// A cross cursor replaces the default drag cursors while dragging; the sample list and decor
/// palette do the same.
/// </summary>
private void PictNoteKind_GiveFeedback(object sender, GiveFeedbackEventArgs e)
{
    e.UseDefaultCursors = false;
    Cursor.Current = Cursors.Cross;
}

private void PictNoteKind_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
{
    PageMgr.DragDropSrc_QueryContinueDrag(e);
}


private void ListSamples_MouseDown(object sender, MouseEventArgs e)
{
    if(e.Button == MouseButtons.Left)
        PageMgr.DragDropSrc_MouseDown(e);
}

/// <summary>
/// The payload for a sample is 1, the next-note length and the sample's item data plus 256, such as
/// "1,480,259" for sample 3 at 480 ticks.
/// </summary>
private void ListSamples_MouseMove(object sender, MouseEventArgs e)
{
    if(e.Button == MouseButtons.Left)
    {
        int iSample = UiCtrl.ItemDataOfSelectedIndex(ListSamples);
        string sz = Convert.ToString(1) + "," + Convert.ToString(NoteDuration(-1)) + "," + Convert.ToString(iSample + 256);
        PageMgr.DragDropSrc_MouseMove(ListSamples, e, sz);
    } // if
}

private void ListSamples_MouseUp(object sender, MouseEventArgs e)
{
    PageMgr.DragDropSrc_MouseUp();
}

private void ListSamples_GiveFeedback(object sender, GiveFeedbackEventArgs e)
{
    e.UseDefaultCursors = false;
    Cursor.Current = Cursors.Cross;
}

private void ListSamples_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
{
    PageMgr.DragDropSrc_QueryContinueDrag(e);
}


/// <summary>
/// Sets the track's staff style at the cursor and lays out the forms again when that changes the
/// staff layout, or just repaints the staff otherwise.
/// </summary>
private void ComboStyle_SelectedIndexChanged(object sender, EventArgs e)
{
int style;
int cMultStyles;
bool fMultStylesOld;
int styleOld;
int styleNew;
bool fMultStylesChanged;

    // Nothing happens with no selection, while events are ignored, for tracks at or below
    // SeqMgr.g_fHideTrack1, or without a staff form.
    if(ComboStyle.SelectedIndex < 0 || m_fIgnoreEvents || m_iTrack <= SeqMgr.g_fHideTrack1 || m_pformTrkStaff == null)
        return;
    style = UiCtrl.ItemDataOfSelectedIndex(ComboStyle);
    cMultStyles = TrkUtil.TrackClefsMultStyles(m_iTrack);
    fMultStylesOld = cMultStyles != 0;
    styleOld = TrkUtil.TrackStaffStyle(m_iTrack);
    TrkUtil.SetTrackStaffStyle(m_iTrack, style, PosMgr.GetPosTicks());
    styleNew = TrkUtil.TrackStaffStyle(m_iTrack);
    fMultStylesChanged = cMultStyles != TrkUtil.TrackClefsMultStyles(m_iTrack);
    // Layout is redone when a track without multiple clef styles changes style, or when the number
    // of multiple styles changes.
    if((!fMultStylesOld && styleOld != styleNew) || fMultStylesChanged)
        MDI.LayoutForms();
    else
        PageMgr.InvalidateWinIfVisible1(m_pformTrkStaff);
    UpdateControls();
} // ComboStyle_SelectedIndexChanged


/// <summary>
/// The dialog is placed at the button's top left inside the MDI window and handed to the staff form
/// to show.
/// </summary>
private void CmdTracks_Click(object sender, EventArgs e)
{
    DlgViewTracks dlg = new DlgViewTracks();
    MDI.SetTopLeftWithinMDI(dlg, CmdTracks);
    m_pformTrkStaff.ShowTracksDialog(dlg);
} // CmdTracks_Click


/// <summary>
/// Converts the user value back to 0..127; skipped while SetNoteVolume itself sets the slider.
/// </summary>
private void SliderVolume_ValueChanged(object sender, EventArgs e)
{
    if(!m_fIgnoreEvents)
        SetNoteVolume(PageMgr.Vol127OfVolUser(SliderVolume.Value));
}

/// <summary>
/// Scroll is not guarded by m_fIgnoreEvents and applies e.NewValue directly.
/// </summary>
private void SliderVolume_Scroll(object sender, ScrollEventArgs e)
{
    SetNoteVolume(PageMgr.Vol127OfVolUser(e.NewValue));
}

private void SliderVolume_MouseDown(object sender, MouseEventArgs e)
{
    if(e.Button == MouseButtons.Right)
        PageMgr.EditCtlProperties(0);
}

/// <summary>
/// Releasing the slider also applies its volume to the selected notes on the staff.
/// </summary>
private void SliderVolume_MouseUp(object sender, MouseEventArgs e)
{
    StaffChangeNoteVolOverRange(PageMgr.Vol127OfVolUser(SliderVolume.Value));
}


/// <summary>
/// Acts only when the percent really changes: 150 is stored, kept in m_iZoomPrev and passed to the
/// staff as 1.5, then the forms are laid out again.
/// </summary>
private void ComboZoom_SelectedIndexChanged(object sender, EventArgs e)
{
    int iZoom = UiCtrl.ItemDataOfSelectedIndex(ComboZoom);
    if(iZoom != m_iZoomPrev)
    {
        RegUtilAs.SetRegSettingLong(SZ_CompZ, iZoom);
        m_iZoomPrev = (short)iZoom;
        TrkStaff.SetZoom(iZoom * 0.01f);
        MDI.LayoutForms();
    } // if
} // ComboZoom_SelectedIndexChanged


/// <summary>
/// Index 0 is the entry ShowHide selects; any other index is passed to
/// PageMgr.InstrumentViewerClick.
/// </summary>
private void ComboViewer_SelectedIndexChanged(object sender, EventArgs e)
{
    if(!m_fIgnoreEvents && ComboViewer.SelectedIndex != 0)
        PageMgr.InstrumentViewerClick(ComboViewer.SelectedIndex);
} // ComboViewer_SelectedIndexChanged


// Draws one decor symbol of the palette in the cell at x1, y1.
//
private void DrawDecor(Graphics canvas, int iDecor, int x1, int y1)
{
// Each cell is 30 by 24 pixels; after the frame the drawing area is inset by 5 pixels on every
// side, and each case moves that area to place its image or lines.
int img = -1;
int img2 = -1;
int dxImg2 = 0;
int x2 = x1 + 29;
int y2 = y1 + 23;
int yMid = (y2 + y1) / 2;
bool fBar = false;
bool fDots = false;
int dir = 1;
int dx;

    UiDraw.RectFrame3D(canvas, x1, y1, x2, y2, Pens.White, Pens.Gray);
    x1 += 5;
    x2 -= 5;
    y1 += 5;
    y2 -= 5;

    switch(iDecor)
    {
    case -3: // up-beat
        img = 38;
        break;
    case -2: // prima-seconda volta
        img = 49;
        break;
    case 0: // repeat begin
        fBar = true;
        fDots = true;
        break;
    case 1: // repeat end
        dir = -1;
        // The repeat end is drawn right to left: starting 8 pixels further right with dir -1, the
        // bar lines come before the dots in the mirrored order.
        x1 += 8;
        fBar = true;
        fDots = true;
        break;
    case 2:
    case 29:
    case 30:
        // Decors 2, 29 and 30 are arcs across the inner area; the flag passed is true only for 30.
        UiDraw.ArcWide(canvas, new Rectangle(x1, y1, x2 - x1, y2 - y1), null, iDecor == 30, 0);
        break;
    case 3:
        y1 += 4;
        canvas.DrawLine(Pens.Black, x1, yMid, x2, y1);
        canvas.DrawLine(Pens.Black, x1, yMid + 1, x2, y2 - 4);
        break;
    case 4:
        y1 += 4;
        canvas.DrawLine(Pens.Black, x1, y1, x2, yMid);
        canvas.DrawLine(Pens.Black, x1, y2 - 4, x2, yMid + 1);
        break;
    case 5:
        img = IMGF.Pause;
        x1 += 3;
        y1 += 4;
        break;
    case 6:
        img = IMGF.n1P;
        img2 = IMGF.n1P;
        x1 -= 3;
        dxImg2 = 10;
        y1 -= 2;
        break;
    case 7:
        img = IMGF.n1P;
        x1 += 2;
        y1 -= 2;
        break;
    case 8:
        img = IMGF.n1M;
        img2 = IMGF.n1P;
        x1 -= 3;
        dxImg2 = 11;
        y1 -= 2;
        break;
    case 9:
        img = IMGF.n1M;
        img2 = IMGF.n1F;
        x1 -= 3;
        dxImg2 = 10;
        y1 -= 2;
        break;
    case 10:
        img = IMGF.n1F;
        x1 += 2;
        y1 -= 2;
        break;
    case 11:
        img = IMGF.n1F;
        img2 = IMGF.n1F;
        x1 -= 3;
        dxImg2 = 6;
        y1 -= 2;
        break;
    case 12:
        img = IMGF.n1Segno;
        x1 += 3;
        y1 -= 3;
        break;
    case 13:
        img = IMGF.n1Coda;
        x1 += 3;
        break;
    case 14:
        img = IMGF.n1D;
        img2 = IMGF.n1C;
        x1 -= 4;
        dxImg2 = 16;
        y1 += 1;
        break;
    case 15:
        img = IMGF.n1D;
        img2 = IMGF.n1S;
        x1 -= 4;
        dxImg2 = 16;
        y1 += 1;
        break;
    case 16:
        img = IMGF.n1TR;
        x1 += 2;
        break;
    case 17: // prima volta
    case 18: // seconda volta
        canvas.DrawLine(Pens.Black, x1, y1, x2, y1);
        canvas.DrawLine(Pens.Black, x1, y1, x1, y2);
        canvas.DrawLine(Pens.Black, x2, y1, x2, y2);
        x1 += 4;
        y1 += 3;
        img = (iDecor == 18) ? IMGF.n1Two : IMGF.n1One;
        break;
    case 19:
    case 31:
        fBar = true;
        break;
    case 20:
    case 34:
        canvas.DrawString("Text", this.Font, Brushes.Black, x1 - 4f, y1 + 2f);
        break;
    case 21:
        img = 27;
        x1 += 2;
        y1 += 3;
        break;
    case 22:
        img = IMGF.WRest;
        x1 += 3;
        y1 += 5;
        break;
    case 23:
        img = IMGF.HRest;
        x1 += 3;
        y1 += 5;
        break;
    case 24:
        img = IMGF.QRest;
        x1 += 5;
        y1 += 7;
        break;
    case 25:
        img = IMGF.n8Rest;
        x1 += 5;
        y1 += 5;
        break;
    case 26:
        img = IMGF.n16Rest;
        x1 += 5;
        y1 += 5;
        break;
    case 27:
        img = IMGF.n32Rest;
        x1 += 5;
        y1 += 5;
        break;
    case 28:
        img = IMGF.Dot;
        x1 += 5;
        y1 += 5;
        break;
    case 32:
        img = IMGF.n1Grace;
        x1 += 3;
        y1 -= 3;
        break;
    case 33:
        canvas.DrawLine(Pens.Black, x1 + 8, y1, x1, y2);
        canvas.DrawLine(Pens.Black, x1 + 14, y1, x1 + 6, y2);
        break;
    case 35:
        img = IMGF.ParenSharp;
        x1 += 4;
        y1 -= 1;
        break;
    case 36:
        img = IMGF.ParenFlat;
        x1 += 4;
        y1 += 3;
        break;
    default:
        break;
    } // switch

    // Bars for a cell at x = 0: repeat begin draws lines at 9, 10 and 13 and dots at 16; repeat
    // end draws lines at 17, 16 and 13 and dots at 10.
    if(fBar)
    {
        x1 += 4;
        canvas.DrawLine(Pens.Black, x1, y1, x1, y2);
        if(iDecor != 31)
        {
            x1 += dir;
            canvas.DrawLine(Pens.Black, x1, y1, x1, y2);
        } // if
        dx = dir * 3;
        x1 += dx;
        canvas.DrawLine(Pens.Black, x1, y1, x1, y2);
        // The two dot marks sit at 4..5 and 8..9 pixels below the top of the inner area.
        if(fDots)
        {
            x1 += dx;
            canvas.DrawLine(Pens.Black, x1, y1 + 4, x1, y1 + 5);
            canvas.DrawLine(Pens.Black, x1, y1 + 8, x1, y1 + 9);
        } // if
    } // if bar

    if(img != -1)
        ImgUtil.ImageDraw(canvas, img, x1, y1, 1f);
    // A second image, when set, is drawn dxImg2 pixels right of the first.
    if(img2 != -1)
        ImgUtil.ImageDraw(canvas, img2, dxImg2 + x1, y1, 1f);
} // DrawDecor


/// <summary>
/// Draws cells 0 through UB_IXYDECOR, each at column (ixy mod 9) times 30 and row (ixy / 9) times
/// 24, with the decor the table holds for that cell.
/// </summary>
private void PictDecor_Paint(object sender, PaintEventArgs epaint)
{
int ixy;
int row;

    for(ixy = 0; ixy <= UB_IXYDECOR; ixy++)
    {
        row = ixy / DECOR_PICT_COLS;
        DrawDecor(epaint.Graphics, m_mpIxydecorToIdecor[ixy], (ixy - row * DECOR_PICT_COLS) * 30, row * 24);
    } // for
} // PictDecor_Paint


/// <summary>
/// Records which decor a left press landed on so PictDecor_MouseMove can drag it; the -1 cell
/// records -1 and so never starts a drag.
/// </summary>
private void PictDecor_MouseDown(object sender, MouseEventArgs e)
{
    if(e.Button == MouseButtons.Left)
    {
        int ixy = IxyDecor(e.X, e.Y);
        if(ixy >= 0 && ixy <= UB_IXYDECOR)
        {
            m_iDecorDrag = m_mpIxydecorToIdecor[ixy];
            PageMgr.DragDropSrc_MouseDown(e);
        } // if
    } // if
} // PictDecor_MouseDown


/// <summary>
/// Without a button it updates the tooltip; with the left button it drags the decor chosen on
/// mouse-down as "2,decor,-1".
/// </summary>
private void PictDecor_MouseMove(object sender, MouseEventArgs e)
{
    if(e.Button == MouseButtons.None)
    {
        int ixy = IxyDecor(e.X, e.Y);
        if(ixy >= 0 && ixy <= UB_IXYDECOR)
        {
            int iDecor = m_mpIxydecorToIdecor[ixy];
            // The tooltip is set only when the pointer reaches a different decor, so it is not
            // reset on every move; special cells get their name in front of the general hint.
            if(m_iDecorTooltipPrev != iDecor)
            {
                m_iDecorTooltipPrev = iDecor;
                string szTip = "Drag these symbols to the staff or select Insert Notation from the Edit menu.";
                string szName = "";
                if(iDecor == SpecialDecor_UpBeat)
                    szName = "Up-Beat (incomplete first measure)";
                else if(iDecor == SpecialDecor_PrimaSecondaVolta)
                    szName = "Prima-Volta + Repeat-End + Seconda-Volta";
                else if(iDecor == 0)
                    szName = "Repeat-Begin";
                else if(iDecor == 1)
                    szName = "Repeat-End";
                else if(iDecor == 17)
                    szName = "Prima-Volta";
                else if(iDecor == 18)
                    szName = "Seconda-Volta";
                if(!string.IsNullOrEmpty(szName))
                    szTip = szName + ".  " + szTip;
                ToolTip1.SetToolTip(PictDecor, szTip);
            } // if
        } // if
    }
    else if(e.Button == MouseButtons.Left && m_iDecorDrag != -1)
    {
        string sz = Convert.ToString(2) + "," + Convert.ToString(m_iDecorDrag) + ",-1";
        PageMgr.DragDropSrc_MouseMove(PictDecor, e, sz);
    } // if
} // PictDecor_MouseMove


private void PictDecor_GiveFeedback(object sender, GiveFeedbackEventArgs e)
{
    e.UseDefaultCursors = false;
    Cursor.Current = Cursors.Cross;
}

private void PictDecor_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
{
    PageMgr.DragDropSrc_QueryContinueDrag(e);
}

/// <summary>
/// Resetting to -1 stops later moves with the left button from dragging a symbol picked before.
/// </summary>
private void PictDecor_MouseUp(object sender, MouseEventArgs e)
{
    m_iDecorDrag = -1;
    PageMgr.DragDropSrc_MouseUp();
}


/// <summary>
/// Asks for 1..100 rests; the result is cast to int and only counts above 0 are inserted.
/// </summary>
private void CmdInsertRests_Click(object sender, EventArgs e)
{
    LogUtil1.LogControlClick(CmdInsertRests);
    int cRests = (int)UiPrompt.PromptNumber("Enter the number of rests to insert", 1d, 100d);
    if(cRests > 0)
        InsertRests(cRests);
} // CmdInsertRests_Click


/// <summary>
/// The sample list is refilled after the dialog, as samples may have been added or removed.
/// </summary>
private void CmdSamples_Click(object sender, EventArgs e)
{
    DlgSamples.ShowDlgSamples(-1, true);
    UpdateSamples();
} // CmdSamples_Click


/// <summary>
/// Converts the visible index to a full tab number, stores it, creates or removes the properties
/// panel, and sets the strip's tooltip for that tab.
/// </summary>
private void ts_SelectedIndexChanged(object sender, EventArgs e)
{
int iTab;
string sz = "";

    if(m_fIgnoreEvents)
        return;
    iTab = ts.SelectedIndex;
    // Map the visible tab index to the full tab index.
    if((m_maskTabs & FTAB_TooWideForNextNote) != 0 && iTab >= TAB_NextNote)
        iTab++;
    // With both tabs hidden, visible index 0 becomes 1 and then 2, which is TAB_Decor.
    if((m_maskTabs & (FTAB_ViewNoteProps | FTAB_TooNarrowForNoteProps)) != 0 && iTab >= TAB_NoteProps)
        iTab++;
    RegUtilAs.SetRegSettingLong(SZ_CompTI, iTab);
    // Every tab but Properties removes the properties panel, so it exists only while its tab is
    // selected.
    if(iTab != TAB_NoteProps)
        ShowNotePropsInTab(false);
    switch(iTab)
    {
    case 0:
        sz = "Set properties for next note to be inserted";
        break;
    case 1:
        ShowNotePropsInTab(true);
        sz = "Set properties for selected notes";
        break;
    case 2:
        sz = "Drag symbols to the staff";
        break;
    case 3:
        sz = "Tools to build a chord and insert it into the staff";
        break;
    case 4:
        sz = "Drag audio samples to the staff";
        break;
    } // switch
    ToolTip1.SetToolTip(ts, sz);
} // ts_SelectedIndexChanged


/// <summary>
/// Owner drawing fills each tab header with the main window's background brush and centres the page
/// text in the tab rectangle.
/// </summary>
private void ts_DrawItem(object sender, DrawItemEventArgs e)
{
    Graphics gr = e.Graphics;
    TabPage page = ts.TabPages[e.Index];
    Rectangle rectTab = ts.GetTabRect(e.Index);
    gr.FillRectangle(g.Core.BrushBackground(), e.Bounds);
    using(StringFormat sf = new StringFormat())
    {
        sf.Alignment = StringAlignment.Center;
        sf.LineAlignment = StringAlignment.Center;
        gr.DrawString(page.Text, this.Font, Brushes.Black, rectTab, sf);
    }
} // ts_DrawItem



    // Track being edited, or the track of the loop being edited.
    static int m_iTrack;
    /// <summary>
    /// Index of the loop being edited, or -1; shared by every instance like the other static
    /// fields.
    /// </summary>
    static int m_iLoop;

    /// <summary>
    /// Active staff form, taken on construction and on each show; most edits go through it and
    /// HandleShortcut does nothing while it is null.
    /// </summary>
    static TrkStaff m_pformTrkStaff;
    /// <summary>
    /// Decor chosen by the last left press in the palette, or -1 when nothing may be dragged.
    /// </summary>
    static int m_iDecorDrag;

    /// <summary>
    /// Track object edited: the loop's track when editing a loop, otherwise the song track
    /// m_iTrack, or null.
    /// </summary>
    static AsNative.ITrack m_trk;
    static bool m_fIgnoreEvents; // True while page is being initialized.
    /// <summary>
    /// Note kind 0..6: 0 is four quarters long and each step halves the length.
    /// </summary>
    static int m_iNoteKind;
    static bool m_fSwing8thNotes; /* from track property */
    static int m_iVolNote127; // Remember default volume for notes inserted in song.

    static int m_ticksPrevNoteOn;
    static int m_ticksPosWhenShiftUp;
    static int m_iMidiHandler; // Used to restore keyboard handler on exit

    static int m_ticksLyric = 0; // Time of lyrics currently displayed.
    static int m_iLineLyric = 0; // Lyric line
    static bool m_fLyricChanged = false;
    static string m_strTextLyricLastChange = "";
    /// <summary>
    /// Harmonizer flags saved under SZ_HFL; bit 8 gives the cyan highlight and bit 4 is set only
    /// during CmdTryAnother_Click.
    /// </summary>
    static short /* int */ m_flagsHarmonize; // Parms to Harmonizer

    // Index this with ixyDecor to get iDecor.
    static sbyte[] m_mpIxydecorToIdecor;

    // The current pitch range for each instrument.
    static int[] m_rgVoiceLowNote;
    /// <summary>
    /// Six entries each: voices 0..3 hold stored or default ranges, voices 4 and 5 hold -1.
    /// </summary>
    static int[] m_rgVoiceHighNote;
    /// <summary>
    /// Cleared in AfterConstructed.
    /// </summary>
    static Chord m_chordPrev; // Of the last chord harmonized, for <TryAnother>

    /// <summary>
    /// Note and tick that CmdTryAnother_Click passes to InsertNoteOrChord for the alternate
    /// harmony.
    /// </summary>
    static short /* int */ m_iNoteHarmPrev;
    static short /* int */ m_iZoomPrev; // To catch zoom event when unchanged.
    static int m_ticksHarmPrev; // Harmonizer use the previous insert pos, not this current one.

    // When user clicks another, this suppresses the normal timer to erase controls.
    static bool m_fTryAnotherActive = false;

    /// <summary>
    /// Starts at -1, so the first pointer move over the palette always sets a tooltip.
    /// </summary>
    static int m_iDecorTooltipPrev = -1; // Selects the message for decor under the pointer.

    /// <summary>
    /// Exists only while the form is shown; ShowTs creates and removes it.
    /// </summary>
    static ChordBuilder m_pChordBuilder = null;
    static NoteProps m_pNoteProps = null;
    static bool m_fCycleLyricsCalled = false;

    /// <summary>
    /// Per instance, unlike the other state; ScriptChordIns clears it to force a tab rebuild.
    /// </summary>
    private int m_maskTabs; // FTAB_ flags currently in effect

} // TrkCompose
} // astudio
