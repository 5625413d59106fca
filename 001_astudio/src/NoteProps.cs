/*
 * Edits the properties of the selected notes: pitch, volume, start time, duration (note value,
 * tuplet, dotted, staccato or raw ticks) and stem, clef and accidental display flags. Init records
 * each starting value and the NOTEPROPSIN flags. The event handlers then keep m_ticksDur,
 * m_ticksStart and the checkbox states in step with each other, using m_fIgnoreEvents to keep
 * their own control updates from re-running handler work. GetResults compares the current values
 * with the starting ones and reports them as flagsOut, flagsEv and flagsEvMask. The panel starts
 * in modal dialog mode; LayoutEditForm switches it to an embedded edit form, where the OK button
 * becomes Apply and is enabled only while GetResults reports a change.
 */
namespace astudio {
    public partial class NoteProps : System.Windows.Forms.Panel {
        public System.Windows.Forms.TextBox TextTicksDur;
        public System.Windows.Forms.TextBox TextVol;
        public System.Windows.Forms.Button CmdOK;
        public System.Windows.Forms.Button CmdCancel;
        public System.Windows.Forms.Button CmdCloseX;
        public UiFrame1 FrameStartTime;
        public UiFrame1 FrameDuration;
        public UiFrame1 FrameStemOptions;
        /// <summary>
        /// Input bits for the flagsIn argument of Init; the static constructor assigns the powers
        /// of two 1 to 256, and OneOrMoreNotesSelected is the union of the one-note (32) and
        /// multiple-note (64) bits.
        /// </summary>
        public static int NOTEPROPSIN_NoStaccato;
        public static int NOTEPROPSIN_NoStem;
        public static int NOTEPROPSIN_NoPitch;
        public static int NOTEPROPSIN_NoShiftFollowing;
        public static int NOTEPROPSIN_NoDuration;
        public static int NOTEPROPSIN_OneNoteSelected;
        public static int NOTEPROPSIN_MultipleNotesSelected;
        public static int NOTEPROPSIN_Percussion;
        public static int NOTEPROPSIN_OneClef;
        public static int NOTEPROPSIN_OneOrMoreNotesSelected;
        /// <summary>
        /// Output bits for flagsOut; GetResults writes them as the literals 1, 2, 4, 16, 32 and 64,
        /// which match the values the static constructor gives these fields.
        /// </summary>
        public static int NOTEPROPSOUT_StartTimeChanged;
        public static int NOTEPROPSOUT_DurationChanged;
        public static int NOTEPROPSOUT_ShiftFollowingNotes;
        public static int NOTEPROPSOUT_StaccatoChanged;
        public static int NOTEPROPSOUT_PitchChanged;
        public static int NOTEPROPSOUT_VolChanged;
        public static int NOTEPROPSOUT_FlagsEvChanged;

        /// <summary>
        /// Indexes into m_rgCheck, and the Tag of each checkbox. 0 to 5 are the display options
        /// that take a three-state cycle with multiple notes. 6 to 12 are the note values whole to
        /// 64th, so subtracting I_CheckWhole gives a length code of 0 to 6.
        /// </summary>
        private static int I_CheckStem1;
        private static int I_CheckStem2;
        private static int I_CheckOtherClef;
        private static int I_CheckEnharmonic;
        private static int I_CheckAltEnharmonic;
        private static int I_CheckImpliedAccidental;
        private static int I_Check_Stem_Count;
        private static int I_CheckWhole;
        private static int I_CheckHalf;
        private static int I_CheckQuarter;
        private static int I_Check8th;
        private static int I_Check16th;
        private static int I_Check32nd;
        private static int I_Check64th;
        private static int I_CheckDotted;
        private static int I_CheckStaccato;
        private static int I_CheckShiftFollowingNotes;
        /// <summary>
        /// 16, the length of m_rgCheck; AfterConstructed loops over this many boxes to set each Tag
        /// and attach the shared handler.
        /// </summary>
        private static int I_Check_Count;
        /// <summary>
        /// Instance that ShowHideInContainer marks as shown; Active and IsEditFormVisible read it
        /// without checking the caller.
        /// </summary>
        private static NoteProps m_pformActive;

        /// <summary>
        /// Owns ToolTip1 and is disposed through DisposeComponents when the panel is disposed.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip ToolTip1;
        private System.Windows.Forms.Label LabelMidiTicks;
        private System.Windows.Forms.Label NoteValueLabel;
        private System.Windows.Forms.Label LabelVol;
        private System.Windows.Forms.Label LabelShiftDescr;
        private System.Windows.Forms.Label LabelStartTime;
        private System.Windows.Forms.ComboBox ComboNote;
        private System.Windows.Forms.ComboBox ComboTuplet;
        private System.Windows.Forms.CheckBox CheckDotted;
        private System.Windows.Forms.CheckBox CheckStaccato;
        private System.Windows.Forms.CheckBox CheckShiftFollowingNotes;
        private System.Windows.Forms.CheckBox CheckStem1;
        private System.Windows.Forms.CheckBox CheckStem2;
        private System.Windows.Forms.CheckBox CheckOtherClef;
        private System.Windows.Forms.CheckBox CheckEnharmonic;
        private System.Windows.Forms.CheckBox CheckAltEnharmonic;
        private System.Windows.Forms.CheckBox CheckImpliedAccidental;
        private System.Windows.Forms.CheckBox CheckWhole;
        private System.Windows.Forms.CheckBox CheckHalf;
        private System.Windows.Forms.CheckBox CheckQuarter;
        private System.Windows.Forms.CheckBox Check8th;
        private System.Windows.Forms.CheckBox Check16th;
        private System.Windows.Forms.CheckBox Check32nd;
        private System.Windows.Forms.CheckBox Check64th;
        private System.Windows.Forms.Button CmdRepeatDur;
        private asUiCtrls.Slider SliderStartTime;

        /// <summary>
        /// Built in AfterConstructed; its order must match the I_Check constants because
        /// Check_CheckedChanged finds the box to change by the index stored in Tag.
        /// </summary>
        System.Windows.Forms.CheckBox[] m_rgCheck;
        /// <summary>
        /// One CheckState value per display option (0 unchecked, 1 checked, 2 indeterminate).
        /// Check_CheckedChanged uses it to cycle the six options when several notes are selected.
        /// </summary>
        private int[] m_rgValCheck;
        private Quantize m_quant;
        private AsNative.ITrack m_trk;
        /// <summary>
        /// True from AfterConstructed until LayoutEditForm clears it. It decides whether Apply
        /// validates or notifies, whether captions get mnemonic ampersands, and whether
        /// EnableApplyIfAnyChanges does anything.
        /// </summary>
        private bool m_fIsDialog;
        private bool m_fAsEditForm;
        private bool m_fCancel;
        /// <summary>
        /// Chooses which stem bit a checked CheckStem2 yields in GetResults: 1 when true, 2 when
        /// false.
        /// </summary>
        private bool m_fTailUpNew;
        /// <summary>
        /// Set on every edit of TextTicksDur and cleared by Text_LostFocus, which re-parses the
        /// text only when it is set.
        /// </summary>
        private bool m_fTicksChanged;
        /// <summary>
        /// Loaded from flagsEv bit 1024 and updated by the tuplet combo; TicksDurHasChanged uses it
        /// to put the combo back on Duplet for short note lengths.
        /// </summary>
        private bool m_fDuplet;
        private int m_iTrackSave;
        private int m_leftMargin;
        /// <summary>
        /// Current start time in ticks; any difference from m_ticksStartInit sets output bit 1.
        /// </summary>
        private int m_ticksStart;
        private int m_ticksStartInit;
        private int m_ticksPerMeasure;
        /// <summary>
        /// Start of the measure holding the note; SliderChanged snaps start times to an increment
        /// grid measured from here.
        /// </summary>
        private int m_ticksMeasureStart;
        private int m_ticksPer16thNote;
        private int m_ticksPer64thNote;
        private int m_ticksPer16thTriplet;
        private int m_ticksPer16thQuint;
        /// <summary>
        /// Duration in ticks, or -1 when unknown or mixed. For a staccato note it holds twice the
        /// stored length, and GetResults halves it again.
        /// </summary>
        private int m_ticksDur;
        /// <summary>
        /// Length code from Quantize.NoteLen; the code treats 14 to 19 as triplets, 20 and up as
        /// quintuplets, and 26 and up as septuplets.
        /// </summary>
        private int m_nlenDur;
        private int m_ticksDurInit;
        /// <summary>
        /// Starting volume on the 0 to 127 scale, or -1 when more than one note is selected.
        /// </summary>
        private int m_iVol127Init;
        private int m_iNoteInit;
        private int m_flagsEvInit;
        /// <summary>
        /// Mask passed to NoteLen. Init clears bits for lengths above nlenAttr, and
        /// ComboTuplet_SelectedIndexChanged sets them back for triplet (2), quintuplet (4) and
        /// septuplet (8).
        /// </summary>
        private int m_flagsNlen;
        /// <summary>
        /// While true, handlers skip their work, so code that sets controls does not trigger
        /// recalculation or recursion.
        /// </summary>
        private bool m_fIgnoreEvents;
        private int m_flagsIn;
        /// <summary>
        /// Duration stored by the last edit-form Apply; CmdRepeatDur copies it back into
        /// m_ticksDur.
        /// </summary>
        private int m_ticksDurPrevApply;
        private int m_ticksShow;
        /// <summary>
        /// Mouse x recorded by ModelessStartTimeShow; ModelessStartTimeMouse measures drag distance
        /// from it.
        /// </summary>
        private int m_xStart;

        /// <summary>
        /// If InitializeComponent or AfterConstructed throws, fOk stays false and the finally block
        /// disposes the partly built panel before the exception propagates.
        /// </summary>
        public NoteProps()
        {
            bool fOk = false;
            try {
                this.InitializeComponent();
                AfterConstructed();
                fOk = true;
            } finally {
                if (!fOk) base.Dispose(true);
            }
        }

        private void DisposeComponents() {
            System.ComponentModel.IContainer icont = this.components;
            if (icont != null) icont.Dispose();
        }

        /// <summary>
        /// Creates the controls with unscaled dialog positions; LayoutDlg and LayoutEditForm later
        /// set MDI-scaled positions. CmdCloseX shares CmdCancel_Click, which tells the two apart by
        /// sender.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.FrameDuration = new UiFrame1();
            this.FrameStartTime = new UiFrame1();
            this.FrameStemOptions = new UiFrame1();
            this.Check64th = new System.Windows.Forms.CheckBox();
            this.Check32nd = new System.Windows.Forms.CheckBox();
            this.Check16th = new System.Windows.Forms.CheckBox();
            this.Check8th = new System.Windows.Forms.CheckBox();
            this.CheckQuarter = new System.Windows.Forms.CheckBox();
            this.CheckHalf = new System.Windows.Forms.CheckBox();
            this.CheckWhole = new System.Windows.Forms.CheckBox();
            this.TextTicksDur = new System.Windows.Forms.TextBox();
            this.CheckDotted = new System.Windows.Forms.CheckBox();
            this.CheckStaccato = new System.Windows.Forms.CheckBox();
            this.CheckShiftFollowingNotes = new System.Windows.Forms.CheckBox();
            this.LabelMidiTicks = new System.Windows.Forms.Label();
            this.TextVol = new System.Windows.Forms.TextBox();
            this.ComboNote = new System.Windows.Forms.ComboBox();
            this.ComboTuplet = new System.Windows.Forms.ComboBox();
            this.NoteValueLabel = new System.Windows.Forms.Label();
            this.LabelVol = new System.Windows.Forms.Label();
            this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SliderStartTime = new asUiCtrls.Slider();
            this.LabelStartTime = new System.Windows.Forms.Label();
            this.CheckOtherClef = new System.Windows.Forms.CheckBox();
            this.CheckEnharmonic = new System.Windows.Forms.CheckBox();
            this.CheckAltEnharmonic = new System.Windows.Forms.CheckBox();
            this.CheckImpliedAccidental = new System.Windows.Forms.CheckBox();
            this.LabelShiftDescr = new System.Windows.Forms.Label();
            this.CheckStem1 = new System.Windows.Forms.CheckBox();
            this.CheckStem2 = new System.Windows.Forms.CheckBox();
            this.CmdRepeatDur = new System.Windows.Forms.Button();
            this.CmdCloseX = new System.Windows.Forms.Button();
            this.CmdCancel = new System.Windows.Forms.Button();
            this.CmdOK = new System.Windows.Forms.Button();
            this.FrameDuration.SuspendLayout();
            this.FrameStartTime.SuspendLayout();
            this.FrameStemOptions.SuspendLayout();
            this.SuspendLayout();
            //
            // FrameDuration
            //
            this.FrameDuration.Controls.Add(this.CheckWhole);
            this.FrameDuration.Controls.Add(this.CheckHalf);
            this.FrameDuration.Controls.Add(this.CheckQuarter);
            this.FrameDuration.Controls.Add(this.Check8th);
            this.FrameDuration.Controls.Add(this.Check16th);
            this.FrameDuration.Controls.Add(this.Check32nd);
            this.FrameDuration.Controls.Add(this.Check64th);
            this.FrameDuration.Controls.Add(this.CheckStaccato);
            this.FrameDuration.Controls.Add(this.CheckDotted);
            this.FrameDuration.Controls.Add(this.TextTicksDur);
            this.FrameDuration.Controls.Add(this.LabelMidiTicks);
            this.FrameDuration.Controls.Add(this.CheckShiftFollowingNotes);
            this.FrameDuration.Controls.Add(this.CmdRepeatDur);
            this.FrameDuration.Controls.Add(this.ComboTuplet);
            this.FrameDuration.Location = new System.Drawing.Point(2, 154);
            this.FrameDuration.Size = new System.Drawing.Size(403, 90);
            this.FrameDuration.TabStop = false;
            this.FrameDuration.Text = "Note\'s duration";
            //
            // CheckWhole
            //
            this.CheckWhole.Location = new System.Drawing.Point(6, 19);
            this.CheckWhole.Size = new System.Drawing.Size(71, 17);
            this.CheckWhole.TabStop = false;
            this.CheckWhole.Text = "Whole note";
            //
            // CheckHalf
            //
            this.CheckHalf.Location = new System.Drawing.Point(6, 36);
            this.CheckHalf.Size = new System.Drawing.Size(71, 17);
            this.CheckHalf.TabStop = false;
            this.CheckHalf.Text = "Half note";
            //
            // CheckQuarter
            //
            this.CheckQuarter.Location = new System.Drawing.Point(6, 53);
            this.CheckQuarter.Size = new System.Drawing.Size(71, 17);
            this.CheckQuarter.TabStop = false;
            this.CheckQuarter.Text = "Quarter note";
            //
            // Check8th
            //
            this.Check8th.Location = new System.Drawing.Point(6, 70);
            this.Check8th.Size = new System.Drawing.Size(71, 17);
            this.Check8th.TabStop = false;
            this.Check8th.Text = "8th note";
            //
            // Check16th
            //
            this.Check16th.Location = new System.Drawing.Point(92, 19);
            this.Check16th.Size = new System.Drawing.Size(71, 17);
            this.Check16th.TabStop = false;
            this.Check16th.Text = "16th note";
            //
            // Check32nd
            //
            this.Check32nd.Location = new System.Drawing.Point(92, 36);
            this.Check32nd.Size = new System.Drawing.Size(71, 17);
            this.Check32nd.TabStop = false;
            this.Check32nd.Text = "32nd note";
            //
            // Check64th
            //
            this.Check64th.Location = new System.Drawing.Point(92, 53);
            this.Check64th.Size = new System.Drawing.Size(71, 17);
            this.Check64th.TabStop = false;
            this.Check64th.Text = "64th note";
            //
            // CheckStaccato
            //
            this.CheckStaccato.Location = new System.Drawing.Point(92, 70);
            this.CheckStaccato.Size = new System.Drawing.Size(71, 17);
            this.CheckStaccato.TabStop = false;
            //
            // ComboTuplet
            //
            this.ComboTuplet.Location = new System.Drawing.Point(164, 15);
            this.ComboTuplet.Size = new System.Drawing.Size(123, 21);
            this.ComboTuplet.TabStop = false;
            this.ComboTuplet.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboTuplet.SelectedIndexChanged += new System.EventHandler(this.ComboTuplet_SelectedIndexChanged);
            //
            // CheckDotted
            //
            this.CheckDotted.Location = new System.Drawing.Point(164, 36);
            this.CheckDotted.Size = new System.Drawing.Size(58, 17);
            this.CheckDotted.Text = "Dotted";
            this.CheckDotted.TabStop = false;
            //
            // TextTicksDur
            //
            this.TextTicksDur.Location = new System.Drawing.Point(164, 53);
            this.TextTicksDur.Size = new System.Drawing.Size(30, 20);
            this.TextTicksDur.TabStop = false;
            this.TextTicksDur.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.ToolTip1.SetToolTip(this.TextTicksDur, "Note\'s duration in MIDI ticks");
            this.TextTicksDur.TextChanged += new System.EventHandler(this.TextTicksDur_TextChanged);
            this.TextTicksDur.Leave += new System.EventHandler(this.Text_LostFocus);
            //
            // LabelMidiTicks
            //
            this.LabelMidiTicks.Location = new System.Drawing.Point(195, 56);
            this.LabelMidiTicks.Size = new System.Drawing.Size(38, 17);
            this.LabelMidiTicks.TabStop = false;
            this.LabelMidiTicks.Text = "ticks";
            //
            // CmdRepeatDur
            //
            this.CmdRepeatDur.Location = new System.Drawing.Point(235, 51);
            this.CmdRepeatDur.Size = new System.Drawing.Size(65, 22);
            this.CmdRepeatDur.TabStop = false;
            this.CmdRepeatDur.Text = "Set ticks";
            this.ToolTip1.SetToolTip(this.CmdRepeatDur, "Make active note\'s duration the same as when Apply was last pressed");
            this.CmdRepeatDur.Click += new System.EventHandler(this.CmdRepeatDur_Click);
            //
            // CheckShiftFollowingNotes
            //
            this.CheckShiftFollowingNotes.Location = new System.Drawing.Point(164, 73);
            this.CheckShiftFollowingNotes.Size = new System.Drawing.Size(132, 17);
            this.CheckShiftFollowingNotes.TabStop = false;
            this.ToolTip1.SetToolTip(this.CheckShiftFollowingNotes, "This note\'s duration is changing.  When Checked, notes that follow it will get s" +
            "hifted accordingly.  If not Checked, following notes will start at their current" +
            " time.");
            //
            // TextVol
            //
            this.TextVol.Location = new System.Drawing.Point(81, 37);
            this.TextVol.Size = new System.Drawing.Size(82, 20);
            this.TextVol.TabStop = false;
            this.TextVol.TextChanged += new System.EventHandler(this.TextVol_TextChanged);
            this.TextVol.Leave += new System.EventHandler(this.Text_LostFocus);
            //
            // ComboNote
            //
            this.ComboNote.Location = new System.Drawing.Point(40, 7);
            this.ComboNote.Size = new System.Drawing.Size(123, 21);
            this.ComboNote.TabStop = false;
            this.ComboNote.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboNote.SelectedIndexChanged += new System.EventHandler(this.ComboNote_SelectedIndexChanged);
            //
            // NoteValueLabel
            //
            this.NoteValueLabel.Location = new System.Drawing.Point(8, 8);
            this.NoteValueLabel.Size = new System.Drawing.Size(58, 17);
            this.NoteValueLabel.TabStop = false;
            //
            // LabelVol
            //
            this.LabelVol.Location = new System.Drawing.Point(8, 39);
            this.LabelVol.Size = new System.Drawing.Size(82, 17);
            this.LabelVol.TabStop = false;
            //
            // SliderStartTime
            //
            this.SliderStartTime.AutoScale = false;
            this.SliderStartTime.BorderColor = System.Drawing.Color.DarkGray;
            this.SliderStartTime.Image = 0;
            this.SliderStartTime.Location = new System.Drawing.Point(8, 43);
            this.SliderStartTime.Maximum = 100;
            this.SliderStartTime.Minimum = 0;
            this.SliderStartTime.Sensitivity = 50;
            this.SliderStartTime.Size = new System.Drawing.Size(153, 20);
            this.SliderStartTime.Style = 0;
            this.SliderStartTime.TabStop = false;
            this.ToolTip1.SetToolTip(this.SliderStartTime, "Slide to adjust note\'s start time");
            this.SliderStartTime.Value = 50;
            this.SliderStartTime.Scroll += new System.Windows.Forms.ScrollEventHandler(this.SliderStartTime_Scroll);
            //
            // LabelStartTime
            //
            this.LabelStartTime.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.LabelStartTime.Location = new System.Drawing.Point(8, 18);
            this.LabelStartTime.Size = new System.Drawing.Size(153, 21);
            this.LabelStartTime.TabStop = false;
            this.LabelStartTime.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.ToolTip1.SetToolTip(this.LabelStartTime, "Measures : Beats : Ticks");
            //
            // CheckOtherClef
            //
            this.CheckOtherClef.Location = new System.Drawing.Point(6, 44);
            this.CheckOtherClef.Size = new System.Drawing.Size(155, 17);
            this.CheckOtherClef.TabStop = false;
            this.ToolTip1.SetToolTip(this.CheckOtherClef, "Force note to other clef");
            //
            // CheckEnharmonic
            //
            this.CheckEnharmonic.Location = new System.Drawing.Point(6, 60);
            this.CheckEnharmonic.Size = new System.Drawing.Size(155, 17);
            this.CheckEnharmonic.TabStop = false;
            this.ToolTip1.SetToolTip(this.CheckEnharmonic, "Display note as its enharmonic (sharp / flat)");
            //
            // CheckAltEnharmonic
            //
            this.CheckAltEnharmonic.Location = new System.Drawing.Point(6, 77);
            this.CheckAltEnharmonic.Size = new System.Drawing.Size(165, 17);
            this.CheckAltEnharmonic.TabStop = false;
            this.ToolTip1.SetToolTip(this.CheckAltEnharmonic, "For notes that can be displayed as a second enharmonic form");
            //
            // CheckImpliedAccidental
            //
            this.CheckImpliedAccidental.Location = new System.Drawing.Point(6, 93);
            this.CheckImpliedAccidental.Size = new System.Drawing.Size(155, 17);
            this.CheckImpliedAccidental.TabStop = false;
            this.ToolTip1.SetToolTip(this.CheckImpliedAccidental, "Display this note\'s accidental even though it is already implied by the key");
            //
            // FrameStartTime
            //
            this.FrameStartTime.Controls.Add(this.LabelShiftDescr);
            this.FrameStartTime.Controls.Add(this.SliderStartTime);
            this.FrameStartTime.Controls.Add(this.LabelStartTime);
            this.FrameStartTime.Location = new System.Drawing.Point(2, 70);
            this.FrameStartTime.Size = new System.Drawing.Size(172, 80);
            this.FrameStartTime.TabStop = false;
            this.FrameStartTime.TabStop = false;
            this.FrameStartTime.Text = "Note\'s start time";
            //
            // LabelShiftDescr
            //
            this.LabelShiftDescr.AutoSize = true;
            this.LabelShiftDescr.Location = new System.Drawing.Point(8, 61);
            this.LabelShiftDescr.Size = new System.Drawing.Size(0, 13);
            this.LabelShiftDescr.TabStop = false;
            //
            // FrameStemOptions
            //
            this.FrameStemOptions.Controls.Add(this.CheckStem1);
            this.FrameStemOptions.Controls.Add(this.CheckStem2);
            this.FrameStemOptions.Controls.Add(this.CheckOtherClef);
            this.FrameStemOptions.Controls.Add(this.CheckEnharmonic);
            this.FrameStemOptions.Controls.Add(this.CheckAltEnharmonic);
            this.FrameStemOptions.Controls.Add(this.CheckImpliedAccidental);
            this.FrameStemOptions.Location = new System.Drawing.Point(180, 0);
            this.FrameStemOptions.Size = new System.Drawing.Size(225, 143);
            this.FrameStemOptions.TabStop = false;
            this.FrameStemOptions.TabStop = false;
            //
            // CheckStem1
            //
            this.CheckStem1.Location = new System.Drawing.Point(6, 12);
            this.CheckStem1.Size = new System.Drawing.Size(155, 17);
            this.CheckStem1.TabStop = false;
            //
            // CheckStem2
            //
            this.CheckStem2.Location = new System.Drawing.Point(6, 28);
            this.CheckStem2.Size = new System.Drawing.Size(155, 17);
            this.CheckStem2.TabStop = false;
            //
            // CmdCloseX
            //
            this.CmdCloseX.Location = new System.Drawing.Point(252, 250);
            this.CmdCloseX.UseVisualStyleBackColor = false;
            this.CmdCloseX.Size = new System.Drawing.Size(11, 10);
            this.CmdCloseX.Margin = new System.Windows.Forms.Padding(0);
            this.CmdCloseX.Padding = new System.Windows.Forms.Padding(0);
            this.CmdCloseX.TabStop = false;
            this.CmdCloseX.Click += new System.EventHandler(this.CmdCancel_Click);
            //
            // CmdCancel
            //
            this.CmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CmdCancel.Location = new System.Drawing.Point(330, 250);
            this.CmdCancel.Size = new System.Drawing.Size(75, 25);
            this.CmdCancel.TabStop = false;
            this.CmdCancel.Text = "Cancel";
            this.CmdCancel.Click += new System.EventHandler(this.CmdCancel_Click);
            //
            // CmdOK
            //
            this.CmdOK.Location = new System.Drawing.Point(252, 250);
            this.CmdOK.Size = new System.Drawing.Size(75, 25);
            this.CmdOK.TabStop = false;
            this.CmdOK.Text = "OK";
            this.CmdOK.Click += new System.EventHandler(this.CmdOK_Click);
            //
            // NoteProps
            //
            this.ClientSize = new System.Drawing.Size(408, 285);
            this.Controls.Add(this.FrameStemOptions);
            this.Controls.Add(this.FrameStartTime);
            this.Controls.Add(this.FrameDuration);
            this.Controls.Add(this.TextVol);
            this.Controls.Add(this.ComboNote);
            this.Controls.Add(this.NoteValueLabel);
            this.Controls.Add(this.LabelVol);
            this.Controls.Add(this.CmdCloseX);
            this.Controls.Add(this.CmdCancel);
            this.Controls.Add(this.CmdOK);
            this.Name = "NoteProps";
            this.FrameDuration.ResumeLayout(false);
            this.FrameDuration.PerformLayout();
            this.FrameStartTime.ResumeLayout(false);
            this.FrameStartTime.PerformLayout();
            this.FrameStemOptions.ResumeLayout(false);
            this.FrameStemOptions.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public static NoteProps Active() {
            return m_pformActive;
        }

        /// <summary>
        /// Returns false when no instance has been marked as shown.
        /// </summary>
        public static bool IsEditFormVisible() {
            bool f;
            if ((m_pformActive != null)) f = m_pformActive.Visible;
            else f = false;
            return f;
        }

        /// <summary>
        /// Paints only in the embedded edit form. It fills the left margin, right margin and area
        /// below the frames with the active staff's back color (white if none), outlines the frame
        /// area in dark gray, then covers a 4-pixel strip at each side with the core background
        /// brush.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs epaint) {
            if ((!m_fIsDialog && m_fAsEditForm)) {
                System.Drawing.Graphics graphics = epaint.Graphics;
                int yBottom;
                // Placeholder value; it is always overwritten before use.
                int xRt = 99999;
                System.Drawing.Brush brush = System.Drawing.Brushes.White;
                int xLt;
                bool fDisposeBrush = false;
                if ((TrkStaff.Active() != null)) {
                    brush = new System.Drawing.SolidBrush(TrkStaff.Active().BackColor);
                    fDisposeBrush = true;
                }

                // Right edge of the outlined area. For example, a width of 800 with margin 10
                // gives 790, moved further right if FrameStemOptions extends past it.
                xRt = (this.ClientSize.Width - m_leftMargin);
                if ((FrameStemOptions.Bounds.Right > xRt)) xRt = FrameStemOptions.Bounds.Right;
                yBottom = FrameStemOptions.Bounds.Bottom;
                int yMx = this.ClientSize.Height;
                {
                    // Left margin strip, down to the bottom of the stem options frame.
                    System.Drawing.Rectangle rc = new System.Drawing.Rectangle(0, 0, m_leftMargin, yBottom);
                    graphics.FillRectangle(brush, rc);
                }

                {
                    // Right strip from xRt; it uses m_leftMargin as its width, so both side strips
                    // are the same width.
                    System.Drawing.Rectangle rc = new System.Drawing.Rectangle(xRt, 0, m_leftMargin, yBottom);
                    graphics.FillRectangle(brush, rc);
                }

                {
                    // Full-width strip below the frames, reaching the bottom of the client area.
                    System.Drawing.Rectangle rc = new System.Drawing.Rectangle(0, yBottom, this.ClientSize.Width, (yMx - yBottom));
                    graphics.FillRectangle(brush, rc);
                }

                graphics.DrawLine(System.Drawing.Pens.DarkGray, m_leftMargin, 0, xRt, 0);
                xLt = m_leftMargin;
                graphics.DrawLine(System.Drawing.Pens.DarkGray, xLt, 0, xLt, yBottom);
                graphics.DrawLine(System.Drawing.Pens.DarkGray, m_leftMargin, yBottom, xRt, yBottom);
                graphics.DrawLine(System.Drawing.Pens.DarkGray, xRt, yBottom, xRt, 0);
                // Drawn last so the 4-pixel edge strips paint over the fills beneath them.
                graphics.FillRectangle(g.Core.BrushBackground(), 0, 0, 4, this.Height);
                graphics.FillRectangle(g.Core.BrushBackground(), (this.ClientRectangle.Width - 4), 0, 4, this.Height);
                // Only the SolidBrush created above is disposed; Brushes.White is a shared system
                // brush and must not be disposed.
                if (fDisposeBrush) ((System.IDisposable)(brush)).Dispose();
            }
        }

        public bool IsDialog() {
            return m_fIsDialog;
        }

        public bool CancelPressed() {
            return m_fCancel;
        }

        public int GetTicksStart() {
            return m_ticksStart;
        }

        public bool IsApplyEnabled() {
            return CmdOK.Enabled;
        }

        public void ShowHideInContainer(int flags, System.Windows.Forms.Control ctrlContainer, bool fNotePropActiveForm) {
            // Bit 2 marks this panel as the shown instance and bit 64 clears it, both only when
            // fNotePropActiveForm is set; when both bits are present the clear runs second, so the
            // result is null.
            if (((flags & 2) != 0) && fNotePropActiveForm) m_pformActive = this;
            if (((flags & 64) != 0) && fNotePropActiveForm) m_pformActive = null;
        }

        /// <summary>
        /// Switches the panel to edit-form mode. It places the three frames side by side, starting
        /// 166 scaled units right of the margin, with each next frame at the previous one's right
        /// edge. OK (renamed Apply) and Cancel sit to the left of the start-time frame. Apply
        /// starts disabled.
        /// </summary>
        public void LayoutEditForm(int leftMargin, System.Drawing.Size clientSize, bool fAsEditForm) {
            if ((this != null)) {
                this.SuspendLayout();
                m_fIsDialog = false;
                m_fCancel = false;
                m_fAsEditForm = fAsEditForm;
                m_leftMargin = leftMargin;
                this.ClientSize = clientSize;
                NoteValueLabel.Location = MDI.ScalePoint((m_leftMargin + 4), 8);
                ComboNote.Location = MDI.ScalePoint((m_leftMargin + 40), 7);
                FrameStartTime.Location = MDI.ScalePoint((m_leftMargin + 166), 1);
                FrameStartTime.Size = MDI.ScaleSize(172, 95);
                FrameStartTime.Text = "Current note\'s start time";
                // Uses the already scaled Bounds.Right of the previous frame, so the point is not
                // scaled again.
                FrameDuration.Location = new System.Drawing.Point(FrameStartTime.Bounds.Right, 1);
                FrameDuration.Size = MDI.ScaleSize(320, 95);
                FrameDuration.Text = "Current note\'s duration";
                FrameStemOptions.Location = new System.Drawing.Point(FrameDuration.Bounds.Right, 1);
                FrameStemOptions.Size = MDI.ScaleSize(180, 95);
                SliderStartTime.Location = MDI.ScalePoint(8, 43);
                LabelStartTime.Location = MDI.ScalePoint(8, 18);
                CmdCancel.Size = MDI.ScaleSize(75, 25);
                // Cancel is right-aligned against the start-time frame, and OK is then placed
                // immediately to its left.
                CmdCancel.Location = new System.Drawing.Point((FrameStartTime.Left - CmdCancel.Width), MDI.ScaleY(68));
                CmdOK.Size = MDI.ScaleSize(75, 25);
                CmdOK.Location = new System.Drawing.Point((CmdCancel.Left - CmdOK.Width), MDI.ScaleY(68));
                CmdOK.Text = "Apply";
                // Puts the close box 23 pixels in from the right edge, inside the right margin.
                CmdCloseX.Location = new System.Drawing.Point((clientSize.Width - 23 - m_leftMargin), 0);
                CmdCloseX.Size = MDI.ScaleSize(18, 18);
                CmdCloseX.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
                LayoutShared();
                this.ResumeLayout(false);
                EnableApply(false);
            }
        }

        /// <summary>
        /// Restores the dialog layout matching InitializeComponent, with MDI scaling applied. It
        /// leaves m_fIsDialog as it is, so the mode is whatever AfterConstructed or LayoutEditForm
        /// last set.
        /// </summary>
        public void LayoutDlg(System.Drawing.Size clientSize) {
            this.ClientSize = clientSize;
            FrameDuration.Location = MDI.ScalePoint(2, 154);
            FrameDuration.Size = MDI.ScaleSize(403, 90);
            FrameStartTime.Location = MDI.ScalePoint(2, 70);
            FrameStartTime.Size = MDI.ScaleSize(172, 80);
            FrameStemOptions.Location = MDI.ScalePoint(180, 0);
            FrameStemOptions.Size = MDI.ScaleSize(225, 143);
            LayoutShared();
            ComboNote.Location = MDI.ScalePoint(40, 7);
            NoteValueLabel.Location = MDI.ScalePoint(8, 8);
            SliderStartTime.Location = MDI.ScalePoint(8, 43);
            LabelStartTime.Location = MDI.ScalePoint(8, 18);
            CmdOK.Location = MDI.ScalePoint(252, 250);
            CmdOK.Size = MDI.ScaleSize(75, 25);
            CmdCancel.Location = MDI.ScalePoint(330, 250);
            CmdCancel.Size = MDI.ScaleSize(75, 25);
        }

        /// <summary>
        /// Loads one note's values, or the shared values of a selection, and sets each control's
        /// visibility and enabled state from flagsIn. It must run before GetResults, because it
        /// records the starting values that GetResults compares against.
        /// </summary>
        public void Init(AsNative.ITrack trk, int iTrackSave, int flagsIn, Quantize quant, int iNote, int iVol127, int ticksStart, int ticksDur, bool fTailUp, int flagsEv, int nlenAttr) {
            this.SuspendLayout();
            m_fCancel = false;
            // Starts with bits 1 to 16 set; each lower nlenAttr threshold clears one tuplet bit.
            // For example, nlenAttr 18 gives 31, then 23, then 23 & ~4 = 19.
            m_flagsNlen = 31;
            if ((nlenAttr < 26)) m_flagsNlen = 23;
            if ((nlenAttr < 20)) m_flagsNlen = (m_flagsNlen & -5);
            if ((nlenAttr < 14)) m_flagsNlen = (m_flagsNlen & -3);
            m_iTrackSave = iTrackSave;
            // Only the modal dialog gets mnemonic ampersands in its captions.
            string amp = (m_fIsDialog? "&" : "");
            CheckEnharmonic.Text = ("Display " + (amp + "Enharmonic"));
            CheckStaccato.Text = (amp + "Staccato");
            CheckShiftFollowingNotes.Text = ("S" + (amp + "hift notes that follow"));
            NoteValueLabel.Text = (amp + "Note:");
            LabelVol.Text = ("Note " + (amp + "Volume:"));
            CheckOtherClef.Text = ("Move note to other " + (amp + "clef"));
            CheckAltEnharmonic.Text = ("Display " + (amp + "Alternate Enharmonic"));
            CheckImpliedAccidental.Text = ("Display " + (amp + "Implied accidental"));
            // CheckStem1 always offers "down"; the caption of CheckStem2 is chosen per note
            // further on.
            CheckStem1.Text = ("Force stem to point " + (amp + "down"));
            bool fEditForm = !m_fIsDialog;
            m_trk = trk;
            m_quant = quant;
            m_flagsIn = flagsIn;
            m_iNoteInit = iNote;
            m_flagsEvInit = flagsEv;
            // Bit 1024 of flagsEv is the duplet flag, the same bit GetResults sets when the tuplet
            // combo holds 2.
            m_fDuplet = ((flagsEv & 1024) != 0);
            m_fTailUpNew = false;
            // Only the edit form can be shown with nothing selected; the dialog is treated as
            // always having a selection.
            bool fNoNoteSelected = (fEditForm && (flagsIn & NOTEPROPSIN_OneOrMoreNotesSelected) == 0);
            CheckStaccato.Visible = ((flagsIn & NOTEPROPSIN_NoStaccato) == 0);
            // Duration editing needs a selection and no NoDuration flag. In the edit form the
            // frame stays visible but disabled when a selection exists.
            bool fDuration = ((flagsIn & NOTEPROPSIN_NoDuration) == 0 && (NOTEPROPSIN_OneOrMoreNotesSelected & flagsIn) != 0);
            FrameDuration.Enabled = fDuration;
            FrameDuration.Visible = (fDuration || (fEditForm && !fNoNoteSelected));
            for (int i = I_CheckWhole; (i <= I_Check64th); i++) {
                m_rgCheck[i].Enabled = fDuration;
            }

            TextTicksDur.Enabled = fDuration;
            // Pitch can be edited only with exactly one note selected and no NoPitch flag.
            bool fPitchOne = ((flagsIn & NOTEPROPSIN_NoPitch) == 0 && (flagsIn & NOTEPROPSIN_OneNoteSelected) != 0);
            bool fNoStem = ((flagsIn & NOTEPROPSIN_NoStem) != 0);
            bool fStem = (!fNoStem && (NOTEPROPSIN_OneOrMoreNotesSelected & flagsIn) != 0);
            // The edit form shows the stem row even when it cannot be used, while
            // CheckStem2.Enabled follows fStem.
            bool fStemShow = (fStem || fEditForm);
            SetOptionStemVisible(I_CheckStem2, fStemShow);
            CheckStem2.Enabled = fStem;
            SetOptionStemVisible(I_CheckEnharmonic, (fStemShow && fPitchOne));
            SetOptionStemVisible(I_CheckAltEnharmonic, (fStemShow && fPitchOne));
            SetOptionStemVisible(I_CheckImpliedAccidental, (fStemShow && fPitchOne));
            ComboTuplet.Visible = fStemShow;
            CheckImpliedAccidental.Enabled = fStem;
            bool fEdit;
            fEdit = ((NOTEPROPSIN_OneOrMoreNotesSelected & flagsIn) != 0);
            CheckEnharmonic.Enabled = fEdit;
            CheckAltEnharmonic.Enabled = fEdit;
            // The default for shifting following notes comes from registry bit 177, which
            // GetResults writes back.
            if (fEdit && (flagsIn & NOTEPROPSIN_NoShiftFollowing) == 0) AsBase.UiCtrl.SetCheckBox(CheckShiftFollowingNotes, RegUtilAs.TestRegBit(177));
            else {
                fEdit = false;
                AsBase.UiCtrl.SetCheckBox(CheckShiftFollowingNotes, false);
            }

            CheckShiftFollowingNotes.Enabled = fEdit;
            // fStemShow is reused here and affects only the other-clef option below; a one-clef
            // staff hides it.
            if ((flagsIn & NOTEPROPSIN_OneClef) != 0) fStemShow = false;
            SetOptionStemVisible(I_CheckOtherClef, fStemShow);
            CheckOtherClef.Enabled = fEdit;
            ComboNote.Visible = fPitchOne;
            NoteValueLabel.Visible = fPitchOne;
            // When the pitch row is hidden, the volume row moves up to y 7. In the edit form it is
            // also offset by the left margin.
            int xLabel = 8;
            int yLabelVol = 37;
            if (!m_fIsDialog) xLabel = (m_leftMargin + 4);
            if (!fPitchOne) yLabelVol = 7;
            LabelVol.Location = MDI.ScalePoint(xLabel, (yLabelVol + 2));
            TextVol.Location = MDI.ScalePoint((xLabel + 72), yLabelVol);
            // The start time and track must be stored before InitStartTime, which reads
            // m_ticksStart and m_trk.
            m_ticksStart = ticksStart;
            m_ticksStartInit = ticksStart;
            m_ticksDur = ticksDur;
            InitStartTime();
            // Blocks handler work while the combo and checkboxes below are filled and set.
            m_fIgnoreEvents = true;
            ComboTuplet.Items.Clear();
            // The item data values 0, 2, 3, 5 and 7 are the tuplet counts that the handlers and
            // GetResults test.
            AsBase.UiCtrl.CtrlAddItem(ComboTuplet, "normal", 0);
            AsBase.UiCtrl.CtrlAddItem(ComboTuplet, "Duplet", 2);
            AsBase.UiCtrl.CtrlAddItem(ComboTuplet, "Triplet", 3);
            AsBase.UiCtrl.CtrlAddItem(ComboTuplet, "Quintuplet", 5);
            AsBase.UiCtrl.CtrlAddItem(ComboTuplet, "Septuplet", 7);
            AsBase.UiCtrl.SetCtrlListIndex(ComboTuplet, 0);
            // Single-note branch: the form shows this note's own pitch, volume, flags and start
            // time.
            if ((flagsIn & NOTEPROPSIN_OneNoteSelected) != 0) {
                bool fStemForced;
                m_iVol127Init = iVol127;
                FrameStartTime.Visible = true;
                FrameStartTime.Enabled = true;
                // All six display options start unchecked and enabled before the note's flags are
                // applied.
                for (int i = 0; (i < I_Check_Stem_Count); i++) {
                    m_rgCheck[i].CheckState = System.Windows.Forms.CheckState.Unchecked;
                    m_rgCheck[i].Enabled = true;
                }

                // With one note, only CheckStem2 is shown; its caption depends on the current stem
                // direction.
                SetOptionStemVisible(I_CheckStem1, false);
                // Bits 1 and 2 of flagsEv mark a forced stem. Example: a tail-up note with no
                // forced stem gives false != true, so the box offers "down" and maps to bit 2. A
                // note forced up with its tail up offers a checked "up" that maps to bit 1.
                fStemForced = ((flagsEv & 3) != 0);
                if ((fStemForced != fTailUp)) {
                    AsBase.UiCtrl.SetCtrlCaption(CheckStem2, "Force stem to &point down");
                    m_fTailUpNew = false;
                }
                else {
                    AsBase.UiCtrl.SetCtrlCaption(CheckStem2, "Force stem to &point up");
                    m_fTailUpNew = true;
                }

                AsBase.UiCtrl.SetCheckBox(CheckStem2, fStemForced);
                // These are the same bits GetResults writes: 32 enharmonic, 128 alternate
                // enharmonic, 64 implied accidental, 8 other clef.
                AsBase.UiCtrl.SetCheckBox(CheckEnharmonic, (flagsEv & 32) != 0);
                AsBase.UiCtrl.SetCheckBox(CheckAltEnharmonic, (flagsEv & 128) != 0);
                AsBase.UiCtrl.SetCheckBox(CheckImpliedAccidental, (flagsEv & 64) != 0);
                CheckOtherClef.Enabled = true;
                AsBase.UiCtrl.SetCheckBox(CheckOtherClef, (flagsEv & 8) != 0);
                // Percussion tracks list drum names for the track; other tracks list note names
                // for the key in force at the note's start.
                if (((flagsIn & NOTEPROPSIN_Percussion) != 0)) {
                    SynthMgr.FillDrumNames(ComboNote, iTrackSave, true);
                }
                else {
                    int ks = TrkUtil.TrackKey1(trk, ticksStart);
                    ChordUtil.FillNoteNames(ComboNote, ks);
                }

                // Selects the pitch by item data, not by list position.
                AsBase.UiCtrl.SetListIndexOfItemData(ComboNote, iNote);
                // Bit 4 marks staccato. Its stored duration is doubled here, and GetResults halves
                // it again. For example, a stored 240 shows as 480 and is saved back as 480 >> 1 =
                // 240.
                bool fNoteStaccato = ((flagsEv & 4) != 0);
                AsBase.UiCtrl.SetCheckBox(CheckStaccato, fNoteStaccato);
                if (fNoteStaccato)
                {
                    if ((m_ticksDur != -1)) m_ticksDur = (m_ticksDur * 2);
                }

                FrameStartTime.Visible = true;
                // A negative start time leaves the start label blank.
                if ((ticksStart < 0)) LabelStartTime.Text = "";
                else LabelStartTime.Text = SeqMgr.FormatTimeOfTicks(ticksStart, false, 0);
            }
            else {
                // With several notes or none, no note value is checked, volume and duration are
                // unknown (-1), and the start-time frame is hidden.
                AsBase.UiCtrl.SetCtrlCaption(CheckStem2, "Force stem to &point up");
                m_fTailUpNew = true;
                for (int i = I_CheckWhole; (i <= I_Check64th); i++) {
                    AsBase.UiCtrl.SetCheckBox(m_rgCheck[i], false);
                }

                m_iVol127Init = -1;
                m_ticksDur = -1;
                FrameStartTime.Visible = false;
                FrameStartTime.Enabled = false;
                // The edit form hides the implied-accidental option unless exactly one note is
                // selected.
                if (!m_fIsDialog) SetOptionStemVisible(I_CheckImpliedAccidental, false);
                SetOptionStemVisible(I_CheckStem1, true);
                // Each display option starts indeterminate, mirrored as 2 in m_rgValCheck, and can
                // be clicked only when the multiple-note flag is set.
                for (int i = 0; (i < I_Check_Stem_Count); i++) {
                    m_rgValCheck[i] = 2;
                    m_rgCheck[i].CheckState = System.Windows.Forms.CheckState.Indeterminate;
                    m_rgCheck[i].Enabled = ((flagsIn & NOTEPROPSIN_MultipleNotesSelected) != 0);
                }

                CheckStaccato.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            }

            // Captured after the staccato doubling, so GetResults compares values on the same
            // doubled scale.
            m_ticksDurInit = m_ticksDur;
            // Slider position 50 is the centre, meaning no shift.
            SliderStartTime.Value = 50;
            LabelShiftDescr.Text = "";
            // An unknown duration shows as empty text and disables the tuplet combo.
            if ((m_ticksDur < 0)) {
                TextTicksDur.Text = "";
                ComboTuplet.Enabled = false;
            }
            else {
                TextTicksDur.Text = global::System.Convert.ToString(m_ticksDur);
                ComboTuplet.Enabled = true;
            }

            // Volume is shown in user units; a value of 0 or less leaves the box empty.
            if ((iVol127 > 0)) TextVol.Text = global::System.Convert.ToString(PageMgr.VolUserOfVol127(iVol127));
            else TextVol.Text = "";
            // Derives the note-value, dotted and tuplet controls from m_ticksDur while events are
            // still suppressed.
            TicksDurHasChanged();
            // When nothing is selected, the volume box and OK are hidden and only the hint text is
            // shown.
            bool fOK = !fNoNoteSelected;
            TextVol.Visible = fOK;
            CmdCloseX.Visible = (!m_fIsDialog && m_fAsEditForm);
            CmdOK.Visible = fOK;
            CmdCancel.Visible = (fOK && IsDialog());
            // fOK is reused: percussion tracks and the NoStem flag hide the stem and accidental
            // options.
            if (((flagsIn & NOTEPROPSIN_Percussion) != 0 || fNoStem)) fOK = false;
            FrameStemOptions.Visible = fOK;
            if (fNoNoteSelected) {
                LabelVol.Text = "After you select one or more notes, use this window to change their properties.";
                LabelVol.Size = MDI.ScaleSize(400, 17);
            }
            else {
                LabelVol.Text = ("Note " + (amp + "Volume:"));
                LabelVol.Size = MDI.ScaleSize(82, 17);
            }

            // In the edit form, Apply starts disabled. The repeat-duration button appears only
            // when a positive earlier Apply duration differs from this note's duration.
            if (!m_fIsDialog) {
                EnableApply(false);
                bool fRestore = ((m_ticksDurPrevApply != m_ticksDur) && m_ticksDurPrevApply > 0);
                CmdRepeatDur.Visible = fRestore;
            }

            // UpdateControls runs only when visible; EnableApplyIfAnyChanges does nothing while
            // hidden in any case.
            if (this.Visible) UpdateControls();
            m_fIgnoreEvents = false;
            this.ResumeLayout(false);
        }

        public void ModelessStartTimeShow(AsNative.ITrack trk, AsNative.MidiEvent ev, Quantize quant, int x) {
            LogUtil1.LogEntryCoded(35, 2);
            m_trk = trk;
            m_quant = quant;
            int ticks;
            // Only the returned start tick is used; the out value is ignored.
            m_ticksStart = ev.GetTicks(out ticks);
            m_ticksDur = TrkUtil.NoteDuration(ev);
            // On a swing track, start and duration are converted from swing before being shown and
            // compared.
            if ((TrkUtil.DoesTrackSwing(m_trk))) TrkUtil.ConvertTimeFromSwing(ref m_ticksStart, ref m_ticksDur);
            m_ticksStartInit = m_ticksStart;
            m_ticksDurInit = m_ticksDur;
            InitStartTime();
            TicksDurHasChanged();
            // Reference point for ModelessStartTimeMouse, which maps horizontal drag distance to
            // slider positions.
            m_xStart = x;
            this.Text = "";
            FrameStartTime.Location = new System.Drawing.Point(0, 0);
            // Shrinks the panel to just the start-time frame, moved to the origin.
            this.ClientSize = FrameStartTime.Size;
        }

        /// <summary>
        /// In the edit form, records the applied duration, relabels the repeat button with it,
        /// notifies the staff and returns false, so CmdOK_Click never closes anything. In the
        /// dialog, it commits pending text, validates volume and duration, and returns true when OK
        /// may close.
        /// </summary>
        public bool Apply() {
            int flagsIn;
            if ((!m_fIsDialog)) {
                int ticksDur;
                ticksDur = m_ticksDur;
                // Saved even when not positive, but the repeat button is shown only for a positive
                // value.
                m_ticksDurPrevApply = ticksDur;
                bool f;
                f = (ticksDur > 0);
                CmdRepeatDur.Visible = f;
                CmdRepeatDur.Text = (System.Convert.ToString(m_ticksDur) + " ticks");
                NotifyClientOfChange();
                return false;
            }

            // Commits typed ticks before validation, since the text box may still have focus.
            Text_LostFocus();
            // A blank volume is allowed only with multiple notes, where it means leave each note's
            // volume unchanged; a ValidNumber result below 1 returns focus to the box.
            if ((((m_flagsIn & NOTEPROPSIN_MultipleNotesSelected)) == 0 || !string.IsNullOrEmpty(TextVol.Text))) {
                double volMax;
                volMax = UiPrompt.ValidNumber(TextVol.Text, 1, PageMgr.VolUserOfVol127(127));
                if ((volMax < 1)) {
                    AsBase.UiCtrl.SetCtrlFocus(TextVol);
                    return false;
                }
            }

            flagsIn = m_flagsIn;
            // A single note, unless flagged NoDuration, needs a duration of at least one tick.
            if ((flagsIn & NOTEPROPSIN_NoDuration) == 0 && (m_ticksDur < 1) && (flagsIn & NOTEPROPSIN_MultipleNotesSelected) == 0) return false;
            return true;
        }

        /// <summary>
        /// Builds the results from the current controls and returns true if anything differs from
        /// the values Init recorded. flagsEvMask tells the caller which flagsEv bits to apply.
        /// Besides filling its outputs, it writes registry bit 177 and may move focus to TextVol.
        /// </summary>
        public bool GetResults(ref int iNote, ref int iVol127, ref int ticksStart, ref int ticksDur, ref int flagsEv, ref int flagsEvMask, ref int flagsOut) {
            int ticksDurTemp;
            bool fShiftFollowingNotes;
            flagsOut = 0;
            if ((this == null)) return false;
            fShiftFollowingNotes = AsBase.UiCtrl.TestCheckBox(CheckShiftFollowingNotes);
            // The shift choice is saved only when there was a selection to edit.
            if ((m_flagsIn & NOTEPROPSIN_OneOrMoreNotesSelected) != 0) RegUtilAs.SetRegBitTo(177, fShiftFollowingNotes);
            // -1 means no volume change; it stays so when the box is blank.
            iVol127 = -1;
            string strVol = TextVol.Text;
            if (!string.IsNullOrEmpty(strVol)) {
                int volusMax;
                volusMax = (int)UiPrompt.ValidNumber(strVol, 1, PageMgr.VolUserOfVol127(127));
                // Only the edit form stops here on an invalid value; in the dialog that check is
                // left to Apply.
                if ((volusMax < 1 && !m_fIsDialog)) {
                    TextVol.Focus();
                    return false;
                }
                // Converts user units back to the 0 to 127 scale before comparing.
                iVol127 = PageMgr.Vol127OfVolUser(volusMax);
            }

            // Unless registry bit 53 is set, a difference of exactly 1 from the starting volume is
            // not reported. For example, 100 to 101 sets no bit, but 100 to 102 sets bit 32.
            if ((iVol127 != -1 && iVol127 != m_iVol127Init)) {
                if ((RegUtilAs.TestRegBit(53) || System.Math.Abs(iVol127 - m_iVol127Init) > 1)) flagsOut = (flagsOut | 32);
            }

            int newNote;
            newNote = AsBase.UiCtrl.ItemDataOfSelectedIndex(ComboNote);
            iNote = newNote;
            // A pitch change counts only with one note and a real selection (item data of 0 or
            // more).
            if (((m_flagsIn & NOTEPROPSIN_OneNoteSelected) != 0 && newNote != m_iNoteInit && newNote >= 0)) flagsOut = (flagsOut | 16);

            // With several notes, a zero duration is turned into -1, matching the -1 starting
            // value so it is not reported as a change.
            if (((m_flagsIn & NOTEPROPSIN_MultipleNotesSelected) != 0 && (m_ticksDur == 0))) m_ticksDur = -1;
            int ticksDurT;
            ticksDurT = m_ticksDur;
            ticksDur = ticksDurT;
            // A duration change sets bit 2, and also bit 4 if shifting following notes is allowed
            // and checked.
            if ((ticksDurT != m_ticksDurInit)) {
                flagsOut = (flagsOut | 2);
                if (((m_flagsIn & NOTEPROPSIN_NoShiftFollowing) == 0 && (fShiftFollowingNotes)))
                    flagsOut = (flagsOut | 4);
            }

            ticksStart = m_ticksStart;
            // The start time changes only through the slider or ModelessStartTimeMouse.
            if ((m_ticksStart != m_ticksStartInit)) flagsOut = (flagsOut | 1);
            // -1264 is ~1263, and 1263 = 1024+128+64+32+8+4+2+1 are the bits this form controls,
            // so the note's other initial flag bits are kept.
            flagsEv = (m_flagsEvInit & -1264);
            // Staccato halves the reported duration, for example 480 to 240. Turning staccato on
            // for a note that lacked it also counts as a duration change.
            if ((AsBase.UiCtrl.TestCheckBox(CheckStaccato))) {
                flagsEv = (flagsEv | 4);
                ticksDurTemp = ticksDur;
                if ((ticksDurTemp != -1)) {
                    // Halving keeps an unknown (-1) duration as -1, because -1 is tested before
                    // the shift.
                    ticksDur = (ticksDurTemp >> 1);
                    if ((((m_flagsEvInit ^ flagsEv) & 4) != 0)) flagsOut = (flagsOut | 2);
                }

            }

            // The multi-note "down" box sets bit 2. CheckStem2 sets bit 1 or 2 depending on
            // m_fTailUpNew.
            if ((AsBase.UiCtrl.TestCheckBox(CheckStem1))) flagsEv = (flagsEv | 2);
            else if ((AsBase.UiCtrl.TestCheckBox(CheckStem2))) {
                    if ((m_fTailUpNew)) flagsEv = (flagsEv | 1); 
                    else flagsEv = (flagsEv | 2);
                }

            // Only Duplet is stored as a flag; other tuplets live in the duration itself.
            if ((AsBase.UiCtrl.ItemDataOfSelectedIndex(ComboTuplet) == 2)) flagsEv = (flagsEv | 1024);
            if ((AsBase.UiCtrl.TestCheckBox(CheckEnharmonic))) flagsEv = (flagsEv | 32);
            if ((AsBase.UiCtrl.TestCheckBox(CheckAltEnharmonic))) flagsEv = (flagsEv | 128);
            if ((AsBase.UiCtrl.TestCheckBox(CheckImpliedAccidental))) flagsEv = (flagsEv | 64);
            if ((AsBase.UiCtrl.TestCheckBox(CheckOtherClef))) flagsEv = (flagsEv | 8);
            // By default every controlled bit is applied to the note.
            flagsEvMask = 1263;
            // With several notes, an indeterminate option is removed from the mask, so each note
            // keeps its own value for it. Bit 1024 is never removed, so the mask stays non-zero
            // and bit 64 is always set here.
            if ((((m_flagsIn & NOTEPROPSIN_MultipleNotesSelected)) != 0)) {
                if ((CheckStem1.CheckState == System.Windows.Forms.CheckState.Indeterminate)) flagsEvMask = (flagsEvMask & -3);
                if ((CheckStem2.CheckState == System.Windows.Forms.CheckState.Indeterminate)) flagsEvMask = (flagsEvMask & -2);
                if ((CheckOtherClef.CheckState == System.Windows.Forms.CheckState.Indeterminate)) flagsEvMask = (flagsEvMask & -9);
                if ((CheckImpliedAccidental.CheckState == System.Windows.Forms.CheckState.Indeterminate)) flagsEvMask = (flagsEvMask & -65);
                else flagsOut = (flagsOut | 64);
                if ((CheckEnharmonic.CheckState == System.Windows.Forms.CheckState.Indeterminate)) flagsEvMask = (flagsEvMask & -33);
                else flagsOut = (flagsOut | 64);
                if ((CheckAltEnharmonic.CheckState == System.Windows.Forms.CheckState.Indeterminate)) flagsEvMask = (flagsEvMask & -129);
                else flagsOut = (flagsOut | 64);
                if ((CheckStaccato.CheckState == System.Windows.Forms.CheckState.Indeterminate)) flagsEvMask = (flagsEvMask & -5);
                else flagsOut = (flagsOut | 64);
                if ((flagsEvMask != 0)) flagsOut = (flagsOut | 64);
            }

            int i;
            i = flagsEvMask;
            // Compares only the masked bits, so unchanged bits outside the mask cannot report a
            // change.
            if ((((i & flagsEv)) != ((m_flagsEvInit & i)))) flagsOut = (flagsOut | 64);
            // True when any output bit was set; EnableApplyIfAnyChanges uses this to enable Apply.
            return (flagsOut != 0);
        }

        public void ModelessStartTimeMouse(int x) {
            int slider;
            // Every 5 pixels of drag moves the slider one step from the centre, 50. Integer
            // division truncates toward zero, so +23 gives 54 and -23 gives 46; the result is then
            // clamped to 0 to Maximum.
            slider = (((x - m_xStart) / 5) + 50);
            if ((slider < 0)) slider = 0;
            if ((slider > SliderStartTime.Maximum)) slider = SliderStartTime.Maximum;
            AsBase.UiCtrl.SetCtrlValue(SliderStartTime, slider);
            SliderChanged(slider);
        }

        public void SetTrackOrLoop(int iTrackOrLoop) {
            // A 1-based index, checked against Count(); any value outside 1 to Count clears m_trk.
            if ((iTrackOrLoop > 0 && iTrackOrLoop <= ((AsNative.ITracks)g.Tracks).Count())) m_trk = ((AsNative.ITracks)g.Tracks)[iTrackOrLoop]; 
            else m_trk = null;
        }

        /// <summary>
        /// Refreshes which duration and accidental options may be used, then re-checks whether
        /// Apply should be enabled.
        /// </summary>
        public void UpdateControls() {
            int durCheck;
            bool fOK;
            durCheck = GetDurCheck();
            if (durCheck >= 0) {
                ComboTuplet.Visible = true;
                CheckDotted.Enabled = true;
                // Staccato is offered only for quarter, 8th and 16th notes (indexes 2 to 4); for
                // any other checked value it is cleared and disabled.
                if ((durCheck >= 2 && durCheck <= 4)) CheckStaccato.Enabled = true;
                else {
                    AsBase.UiCtrl.SetCheckBox(CheckStaccato, false);
                    CheckStaccato.Enabled = false;
                }
            }
            else {
                CheckDotted.Enabled = false;
            }

            // With one note, the three accidental display options exclude each other: each is
            // enabled only while the other two are unchecked and stems are allowed.
            if ((0 == (m_flagsIn & NOTEPROPSIN_MultipleNotesSelected))) {
                fOK = false;
                if ((((m_flagsIn & NOTEPROPSIN_NoStem)) == 0) && (((m_flagsIn & (NOTEPROPSIN_OneOrMoreNotesSelected))) != 0)) 
                    fOK = true;
                if ((!AsBase.UiCtrl.TestCheckBox(CheckImpliedAccidental) && !AsBase.UiCtrl.TestCheckBox(CheckAltEnharmonic) && (fOK))) CheckEnharmonic.Enabled = true;
                else CheckEnharmonic.Enabled = false;
                if ((!AsBase.UiCtrl.TestCheckBox(CheckImpliedAccidental) && !AsBase.UiCtrl.TestCheckBox(CheckEnharmonic) && (fOK))) CheckAltEnharmonic.Enabled = true;
                else CheckAltEnharmonic.Enabled = false;
                if ((!AsBase.UiCtrl.TestCheckBox(CheckEnharmonic) && !AsBase.UiCtrl.TestCheckBox(CheckAltEnharmonic) && (fOK))) CheckImpliedAccidental.Enabled = true;
                else CheckImpliedAccidental.Enabled = false;
            }

            // Must run after the enables above, since it reads the resulting checkbox states
            // through GetResults.
            EnableApplyIfAnyChanges();
        }

        public void EnableApply(bool fEnable) {
            // Cyan marks a pending change; otherwise the normal button face colour is restored.
            CmdOK.Enabled = fEnable;
            CmdOK.BackColor = ((fEnable)
                ? System.Drawing.Color.Cyan
                : System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.ButtonFace));
        }

        public bool EnableApplyIfAnyChanges() {
            bool fEnable = default;
            int flagsEvMask = 0;
            int flagsEv = 0;
            int ticksDur = 0;
            int ticksStart = 0;
            int iVol127 = 0;
            int iNote = 0;
            int flagsOut = 0;
            // Does nothing in the dialog, during programmatic updates or while hidden. Otherwise
            // it runs GetResults only for its return value and discards the other outputs.
            if (!m_fIsDialog && !m_fIgnoreEvents && this.Visible) {
                fEnable = GetResults(ref iNote, ref iVol127, ref ticksStart, ref ticksDur, ref flagsEv, ref flagsEvMask, ref flagsOut);
                EnableApply(fEnable);
                return fEnable;
            }
            else return false;
        }

        public void NotifyClientOfChange() {
            // Only in the edit form, and only while a staff's edit form is visible, the staff
            // re-reads the values and Apply is disabled until the next change.
            if (!m_fIsDialog && TrkStaff.IsEditFormVisible()) {
                TrkStaff.Active().NotePropsChanged();
                EnableApply(false);
            }
        }

        private void AfterConstructed() {
            // Runs once after InitializeComponent and puts the panel in dialog mode, with no
            // margin and no earlier Apply duration.
            PageMgr.DefaultCtlProperties(SliderStartTime, 0);
            ToolTip1.SetToolTip(this.TextVol, ("Volume from 0 to " + PageMgr.VolUserOfVol127(127)));
            m_fIsDialog = true;
            m_fCancel = false;
            m_fAsEditForm = false;
            m_leftMargin = 0;
            // Six entries, one per display option (I_Check_Stem_Count).
            m_rgValCheck = new int[6];
            // Order must match the I_Check constants, which the static constructor sets before any
            // instance exists.
            m_rgCheck = new System.Windows.Forms.CheckBox[]{
                            this.CheckStem1,
                            this.CheckStem2,
                            this.CheckOtherClef,
                            this.CheckEnharmonic,
                            this.CheckAltEnharmonic,
                            this.CheckImpliedAccidental,
                            this.CheckWhole,
                            this.CheckHalf,
                            this.CheckQuarter,
                            this.Check8th,
                            this.Check16th,
                            this.Check32nd,
                            this.Check64th,
                            this.CheckDotted,
                            this.CheckStaccato,
                            this.CheckShiftFollowingNotes};
            // Each box stores its index in Tag, and all share Check_CheckedChanged.
            for (int i = 0; (i < I_Check_Count); i++) {
                m_rgCheck[i].Tag = i;
                m_rgCheck[i].CheckedChanged += new System.EventHandler(this.Check_CheckedChanged);
            }

            CmdRepeatDur.Visible = false;
            m_ticksDurPrevApply = 0;
        }

        private void LayoutShared() {
            CheckDotted.Visible = true;
            // Scaled layout shared by both modes, for the controls inside the duration frame and
            // the sizes of the other controls.
            CmdCloseX.Image = ImgUtil.ImageRsrcOfStr("x");
            CheckWhole.Location = MDI.ScalePoint(6, 19);
            CheckWhole.Size = MDI.ScaleSize(65, 17);
            CheckHalf.Location = MDI.ScalePoint(6, 36);
            CheckHalf.Size = MDI.ScaleSize(65, 17);
            CheckQuarter.Location = MDI.ScalePoint(6, 53);
            CheckQuarter.Size = MDI.ScaleSize(65, 17);
            Check8th.Location = MDI.ScalePoint(6, 70);
            Check8th.Size = MDI.ScaleSize(65, 17);
            Check16th.Location = MDI.ScalePoint(92, 19);
            Check16th.Size = MDI.ScaleSize(65, 17);
            Check32nd.Location = MDI.ScalePoint(92, 36);
            Check32nd.Size = MDI.ScaleSize(65, 17);
            Check64th.Location = MDI.ScalePoint(92, 53);
            Check64th.Size = MDI.ScaleSize(65, 17);
            CheckStaccato.Location = MDI.ScalePoint(92, 70);
            CheckStaccato.Size = MDI.ScaleSize(65, 17);
            ComboTuplet.Location = MDI.ScalePoint(164, 12);
            ComboTuplet.Size = MDI.ScaleSize(126, 21);
            CheckDotted.Location = MDI.ScalePoint(164, 33);
            CheckDotted.Size = MDI.ScaleSize(58, 17);
            TextTicksDur.Location = MDI.ScalePoint(164, 50);
            TextTicksDur.Size = MDI.ScaleSize(30, 20);
            LabelMidiTicks.Location = MDI.ScalePoint(195, 53);
            LabelMidiTicks.Size = MDI.ScaleSize(30, 17);
            CmdRepeatDur.Location = MDI.ScalePoint(225, 48);
            CmdRepeatDur.Size = MDI.ScaleSize(65, 22);
            CheckShiftFollowingNotes.Location = MDI.ScalePoint(164, 70);
            CheckShiftFollowingNotes.Size = MDI.ScaleSize(132, 17);
            CheckStem1.Size = MDI.ScaleSize(155, 17);
            CheckStem2.Size = MDI.ScaleSize(155, 17);
            CheckOtherClef.Size = MDI.ScaleSize(155, 17);
            CheckEnharmonic.Size = MDI.ScaleSize(155, 17);
            CheckAltEnharmonic.Size = MDI.ScaleSize(165, 17);
            CheckImpliedAccidental.Size = MDI.ScaleSize(155, 17);
            TextVol.Size = MDI.ScaleSize(82, 20);
            ComboNote.Size = MDI.ScaleSize(123, 21);
            NoteValueLabel.Size = MDI.ScaleSize(58, 17);
            LabelVol.Size = MDI.ScaleSize(82, 17);
            SliderStartTime.Size = MDI.ScaleSize(153, 20);
            LabelStartTime.Size = MDI.ScaleSize(153, 21);
            LabelShiftDescr.Location = MDI.ScalePoint(8, 61);
        }

        private void InitStartTime() {
            int tpm;
            // Measure length and start are taken at the note's start, so time-signature changes
            // along the track are respected.
            tpm = TrkUtil.TrackTicksPerMeasure1(m_trk, m_ticksStart);
            m_ticksPerMeasure = tpm;
            m_ticksMeasureStart = TrkUtil.TrackMeasureStart1(m_trk, m_ticksStart);
            int tqNote;
            // Grid sizes derived from ticks per quarter note. For example, 480 gives a 16th of
            // 120, a 64th of 30, a 16th triplet of 40 and a 16th quintuplet of 24.
            tqNote = (SeqMgr.TicksPerQNote() / 4);
            m_ticksPer16thNote = tqNote;
            m_ticksPer64thNote = (tqNote / 4);
            m_ticksPer16thTriplet = (tqNote / 3);
            m_ticksPer16thQuint = (tqNote / 5);
        }

        private void UpdateTextTicksDur() {
            // Turns the checked note value, tuplet and dotted choice into m_ticksDur and the ticks
            // text; nothing happens when no note value is checked.
            int cDur = GetDurCheck();
            if (cDur >= 0) {
                // The stem option is hidden for a whole note (index 0).
                bool fStem = (cDur > 0 && (m_flagsIn & NOTEPROPSIN_NoStem) == 0);
                SetOptionStemVisible(I_CheckStem2, fStem);
                int tuplet = AsBase.UiCtrl.ItemDataOfSelectedIndex(ComboTuplet);
                // Dotted and Duplet share the +7 offset. Triplet adds 14, quintuplet 20 and
                // septuplet 26; for example, a quarter (2) triplet becomes 16.
                if ((tuplet != 2) && !AsBase.UiCtrl.TestCheckBox(CheckDotted))
                {
                    if ((tuplet == 3))
                        cDur = (cDur + 14);
                    else if ((tuplet == 5))
                        cDur = (cDur + 20);
                    else if ((tuplet == 7))
                        cDur = (cDur + 26);
                }
                else
                    cDur = (cDur + 7);
                int ticksDur;
                // Quantize converts the length code back into ticks.
                ticksDur = Quantize.TicksOfNlen(cDur);
                m_ticksDur = ticksDur;
                // Shifting following notes is offered only when the duration differs from the
                // start, the caller allows it and notes are selected.
                if (ticksDur != m_ticksDurInit && (m_flagsIn & NOTEPROPSIN_NoShiftFollowing) == 0 && (m_flagsIn & NOTEPROPSIN_OneOrMoreNotesSelected) != 0)
                    CheckShiftFollowingNotes.Enabled = true;
                else
                    CheckShiftFollowingNotes.Enabled = false;
                TextTicksDur.Text = System.Convert.ToString(m_ticksDur);
                ComboTuplet.Enabled = true;
                // Re-applies the staccato and accidental rules after the duration change.
                UpdateControls();
            }
        }

        /// <summary>
        /// Turns a slider position (0 to 100, centre 50) into m_ticksStart and a description.
        /// Within two steps of the centre it moves by a fine increment; beyond that, by four times
        /// that increment.
        /// </summary>
        private void SliderChanged(int iSlider) {
            int ticksIncrement;
            // The default fine step is a 64th. It becomes half a 16th when a 16th does not divide
            // by 4, or a whole 16th when it is odd. Triplet and quintuplet lengths use half their
            // 16th tuplet instead; septuplets fall under the quintuplet test.
            ticksIncrement = m_ticksPer64thNote;
            if ((m_ticksPer16thNote % 4) != 0) ticksIncrement = (m_ticksPer16thNote / 2);
            if ((m_ticksPer16thNote % 2) != 0) ticksIncrement = m_ticksPer16thNote;
            if ((m_nlenDur >= 14 && m_nlenDur < 20)) ticksIncrement = (m_ticksPer16thTriplet / 2);
            if ((m_nlenDur >= 20)) ticksIncrement = (m_ticksPer16thQuint / 2);
            iSlider = (iSlider - 50);
            // Guards the division below against a zero step.
            if ((ticksIncrement <= 0)) ticksIncrement = 1;
            int ticks;
            int ticksMeasure;
            ticksMeasure = m_ticksMeasureStart;
            // Snaps the original start down to the step grid counted from the measure start. For
            // example, start 1000, measure 960 and step 30 give 960 + 30 = 990; even the centre
            // position moves an off-grid note onto the grid.
            int ticksStart = ((((m_ticksStartInit - ticksMeasure) / ticksIncrement) * ticksIncrement) + ticksMeasure);
            string strName = ("Shift note " + ((iSlider > 0)
                ? "right" : "left"));
            string strNote;
            // Near the centre, each step is one fine increment. For example, slider 51 is "one
            // 64th note" and 52 is "one 32nd note", because the count is reset to 1.
            if (iSlider >= -2 && iSlider <= 2) {
                m_ticksStart = ((ticksIncrement * iSlider) + ticksStart);
                strNote = ((iSlider % 2) != 0)
                    ? "64th" : "32nd";
                if ((iSlider != 0)) iSlider = 1;
            }
            else {
                // Beyond ±2, the step is four fine increments and the count is reduced by 2. For
                // example, with a 30-tick step, slider 55 moves 3 × 120 ticks.
                ticksIncrement = (ticksIncrement * 4);
                ticksMeasure = m_ticksMeasureStart;
                ticks = ((((m_ticksStartInit - ticksMeasure) / ticksIncrement) * ticksIncrement) + ticksMeasure);
                if ((iSlider < 0)) iSlider = (iSlider + 2);
                else iSlider = (iSlider - 2);
                m_ticksStart = ((ticksIncrement * iSlider) + ticks);
                if ((iSlider < 0)) iSlider = -iSlider;
                strNote = "16th";
                // An even count of 16ths is described as 8ths, and an even count of those as
                // quarters. For example, slider 56 gives 4, then 2, then "one quarter note".
                if ((iSlider % 2) == 0) {
                    iSlider = (iSlider / 2);
                    strNote = "8th";

                    if ((iSlider % 2) == 0) {
                        iSlider = (iSlider / 2);
                        strNote = "quarter";
                    }

                }

            }

            string strQty;
            if ((iSlider == 1)) strQty = "one";
            else strQty = System.Convert.ToString(iSlider);
            strName = (strName + (" " + (strQty + (" " + (strNote + " note")))));
            if ((iSlider > 1)) strName = (strName + "s");
            // A start at or before zero is clamped to the song start and replaces the description.
            if ((m_ticksStart <= 0)) {
                strName = "Shift note to the start of the song";
                m_ticksStart = 0;
            }
            else if ((m_nlenDur >= 14)) {
                // Tuplet notes get their kind appended to the description.
                string strOfType;
                if ((m_nlenDur >= 20)) strOfType = " quintuplets";
                else strOfType = " triplets";
                strName = (strName + strOfType);
            }

            LabelShiftDescr.Text = strName;
            // The description is hidden only at the exact centre.
            LabelShiftDescr.Visible = !(iSlider == 0);
            ticks = m_ticksStart;
            if ((ticks < 0)) LabelStartTime.Text = "";
            else LabelStartTime.Text = SeqMgr.FormatTimeOfTicks(ticks, false, 0);
            // The new start time may enable Apply through GetResults.
            EnableApplyIfAnyChanges();
        }

        private void ComboNote_SelectedIndexChanged(object sender, System.EventArgs e) {
            // A pitch change may enable Apply; the comparison is done in GetResults.
            EnableApplyIfAnyChanges();
        }

        private void ComboTuplet_SelectedIndexChanged(object sender, System.EventArgs e) {
            // Ignored while Init or other code fills the combo.
            if ((!m_fIgnoreEvents)) {
                int tuplet = AsBase.UiCtrl.ItemDataOfSelectedIndex(ComboTuplet);
                // A whole note (0) or no note value does nothing.
                int nlen = GetDurCheck();
                if (nlen > 0) {
                    // Setting a tuplet bit in m_flagsNlen lets TicksDurHasChanged recognise that
                    // tuplet length later.
                    m_fDuplet = ((tuplet == 2));
                    if ((tuplet == 2)) nlen = (nlen + 7);
                    else if ((tuplet == 3)) {
                        nlen = (nlen + 14);
                        m_flagsNlen = (m_flagsNlen | 2);
                    }
                    else if ((tuplet == 5)) {
                        nlen = (nlen + 20);
                        m_flagsNlen = (m_flagsNlen | 4);
                    }
                    else if ((tuplet == 7)) {
                        nlen = (nlen + 26);
                        m_flagsNlen = (m_flagsNlen | 8);
                    }

                    // If PageMgr rejects the length for the track's resolution, the combo goes
                    // back to Normal. Events are not suppressed then, so this handler runs again
                    // for Normal. Otherwise any tuplet clears Dotted.
                    if (PageMgr.WarningIfBadTicksPerQNote(nlen, m_iTrackSave)) 
                        AsBase.UiCtrl.SetCtrlListIndex(ComboTuplet, 0);
                    else if ((tuplet > 0)) 
                        AsBase.UiCtrl.SetCheckBox(CheckDotted, false);

                    // Recomputes the ticks from the final combo and dotted state.
                    UpdateTextTicksDur();
                    EnableApplyIfAnyChanges();
                }

            }

        }

        private void Check_CheckedChanged(object sender, System.EventArgs e) {
            // Programmatic changes return here; the flag is set again below, so the CheckState
            // writes in this method do not re-enter it.
            if (m_fIgnoreEvents) return;
            System.Windows.Forms.CheckBox cb = (System.Windows.Forms.CheckBox)sender;
            int iCheckBox;
            m_fIgnoreEvents = true;
            iCheckBox = (int)(cb.Tag);
            // Only the six display options use the three-state cycle, and only when several notes
            // are selected; with one note the click is kept as is.
            if (iCheckBox >= 0 && iCheckBox < I_Check_Stem_Count) {
                if ((m_flagsIn & NOTEPROPSIN_MultipleNotesSelected) != 0) {
                    int cNew;
                    int[] rgcheckval = m_rgValCheck;
                    // Each click steps the stored state down and wraps: 2, 1, 0, then back to 2.
                    rgcheckval[iCheckBox] = (rgcheckval[iCheckBox] - 1);
                    if (rgcheckval[iCheckBox] < 0) rgcheckval[iCheckBox] = 2;
                    int iCheckClear = -1;
                    // Stem up/down (0 and 1) and enharmonic/alternate enharmonic are exclusive
                    // pairs; iCheckClear is the partner box.
                    if (iCheckBox <= 1) iCheckClear = 1 - iCheckBox;
                    if ((iCheckBox == I_CheckEnharmonic)) iCheckClear = I_CheckAltEnharmonic;
                    else if ((iCheckBox == I_CheckAltEnharmonic)) iCheckClear = I_CheckEnharmonic;
                    if (iCheckClear >= 0) {
                        cNew = rgcheckval[iCheckBox];
                        // Checked forces the partner to unchecked, and unchecked leaves the
                        // partner unchecked. Returning to 2 restores both to indeterminate only if
                        // the partner was unchecked. For example, from (2,2), clicks give (1,0),
                        // then (0,0), then (2,2).
                        if ((cNew == 1)) {
                            rgcheckval[iCheckBox] = 1;
                            m_rgValCheck[iCheckClear] = 0;
                        }
                        else if ((cNew == 0)) rgcheckval[iCheckClear] = 0;
                        else if ((cNew == 2)) {
                                if ((rgcheckval[iCheckClear] == 0)) {
                                    rgcheckval[iCheckBox] = 2;
                                    m_rgValCheck[iCheckClear] = 2;
                                }
                                else {
                                    rgcheckval[iCheckBox] = 1;
                                    m_rgValCheck[iCheckClear] = 0;
                                }

                            }

                        // Both boxes are set from m_rgValCheck, replacing the state WinForms gave
                        // the clicked box.
                        m_rgCheck[iCheckClear].CheckState = (System.Windows.Forms.CheckState)m_rgValCheck[iCheckClear];
                    }

                    cb.CheckState = (System.Windows.Forms.CheckState)m_rgValCheck[iCheckBox];
                }

            }
            else
            {
                // The note-value boxes act like radio buttons. Unchecking the current one
                // re-checks it; checking another one clears the rest through SetDurCheck.
                if ((iCheckBox >= I_CheckWhole && iCheckBox <= I_Check64th)) {
                    if (!AsBase.UiCtrl.TestCheckBox(cb)) {
                        AsBase.UiCtrl.SetCheckBox(cb, true);
                        UpdateTextTicksDur();
                    }
                    else {
                        SetDurCheck(iCheckBox - I_CheckWhole);
                        UpdateTextTicksDur();
                    }

                }
                else if ((iCheckBox == I_CheckDotted)) {
                        // Dotted resets the tuplet to Normal. If the dotted length (+7) does not
                        // suit the track's resolution, Dotted is unchecked again.
                        if (AsBase.UiCtrl.TestCheckBox(CheckDotted)) {
                            int i = GetDurCheck() + 7;
                            AsBase.UiCtrl.SetListIndexOfItemData(ComboTuplet, 0);
                            if (PageMgr.WarningIfBadTicksPerQNote(i, m_iTrackSave)) AsBase.UiCtrl.SetCheckBox(CheckDotted, false);
                        }

                        // Staccato and dotted changes both recompute the ticks through
                        // UpdateTextTicksDur.
                        UpdateTextTicksDur();
                    }
                    else if ((iCheckBox == I_CheckStaccato)) UpdateTextTicksDur();
            }

            // Events are re-enabled before the refresh calls, so EnableApplyIfAnyChanges is not
            // skipped.
            m_fIgnoreEvents = false;
            EnableApplyIfAnyChanges();
            UpdateControls();
        }

        private void TextVol_TextChanged(object sender, System.EventArgs e) {
            // Only a parsable volume from 1 to the user maximum re-evaluates Apply.
            if (UiPrompt.NumberOfString(TextVol.Text, 1, PageMgr.VolUserOfVol127(127), false) >= 1) {
                EnableApplyIfAnyChanges();
            }
        }

        private void TextTicksDur_TextChanged(object sender, System.EventArgs e) {
            // Set even during programmatic updates, so the next lost focus re-parses whatever text
            // was placed in the box.
            m_fTicksChanged = true;
            if (!m_fIgnoreEvents) {
                if (((m_flagsIn & NOTEPROPSIN_NoShiftFollowing) == 0) && (m_flagsIn & NOTEPROPSIN_OneOrMoreNotesSelected) != 0) {
                    CheckShiftFollowingNotes.Enabled = true;
                }
                else CheckShiftFollowingNotes.Enabled = false;
                // Any typed change enables Apply at once, without comparing values; the comparison
                // happens on leaving the box.
                EnableApply(true);
            }
        }

        private void Text_LostFocus() {
            if (!m_fIgnoreEvents) {
                // Suppresses handlers while the box values are re-derived.
                m_fIgnoreEvents = true;
                if (m_fTicksChanged) {
                    // An empty box means unknown duration (-1).
                    if (string.IsNullOrEmpty(TextTicksDur.Text)) m_ticksDur = -1;
                    else {
                        int ticksMax;
                        // The upper limit is 1000 measures of 4/4.
                        ticksMax = SeqMgr.g_iTicksPerMeasure4_4 * 1000;
                        int ticksDur;
                        // The parsed value is stored even when it is below 1, but only a value of
                        // 1 or more re-derives the note-value boxes.
                        ticksDur = (int)UiPrompt.ValidNumber(TextTicksDur.Text, 1, ticksMax);
                        m_ticksDur = ticksDur;
                        if ((ticksDur >= 1)) TicksDurHasChanged();
                    }
                }

                // Clears the pending-edit mark so the next lost focus does not parse again.
                m_fTicksChanged = false;
                m_fIgnoreEvents = false;
                EnableApplyIfAnyChanges();
            }
        }

        private void Text_LostFocus(object sender, System.EventArgs e) {
            Text_LostFocus();
        }

        private void SliderStartTime_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e) {
            SliderChanged(e.NewValue);
        }

        private int GetDurCheck() {
            // Returns the index from whole (0) to 64th (6) of the first checked box, or -1 if none
            // is checked.
            for (int i = I_CheckWhole; (i <= I_Check64th); i++) {
                if ((AsBase.UiCtrl.TestCheckBox(m_rgCheck[i]))) 
                    return (i - I_CheckWhole);
            }

            return -1;
        }

        private bool SetDurCheck(int nlen) {
            // A length the track's resolution cannot represent produces a PageMgr warning and
            // returns false without changing any box.
            if (PageMgr.WarningIfBadTicksPerQNote(nlen, m_iTrackSave)) return false;
            // Codes 0 to 6 check exactly one box. Any other value leaves the boxes unchanged but
            // still returns true.
            if ((nlen >= 0 && nlen <= 6)) {
                bool fPrev;
                fPrev = m_fIgnoreEvents;
                // Saves and restores the previous flag, so calls nested inside another suppressed
                // update stay suppressed.
                m_fIgnoreEvents = true;
                for (int i = I_CheckWhole; (i <= I_Check64th); i++) {
                    bool f;
                    f = (((i - I_CheckWhole) == nlen));
                    AsBase.UiCtrl.SetCheckBox(m_rgCheck[i], f);
                }

                m_fIgnoreEvents = fPrev;
            }

            return true;
        }

        private void TicksDurHasChanged() {
            // Reverse of UpdateTextTicksDur: sets the shift option, then works out the note value,
            // dotted and tuplet controls from m_ticksDur.
            if (m_ticksDur != m_ticksDurInit && (m_flagsIn & NOTEPROPSIN_NoShiftFollowing) == 0 && (m_flagsIn & NOTEPROPSIN_OneOrMoreNotesSelected) != 0)
                CheckShiftFollowingNotes.Enabled = true;
            else
                CheckShiftFollowingNotes.Enabled = false;
            // An unknown duration (-1) leaves the duration controls as they are.
            if ((m_ticksDur != -1)) {
                int tq;
                int nlen;
                bool fDotted = false;
                int ticksRemainder = 0;
                bool fPrev = m_fIgnoreEvents;
                m_fIgnoreEvents = true;
                // The first attempt allows the tuplet kinds enabled in m_flagsNlen.
                m_nlenDur = m_quant.NoteLen(m_ticksDur, m_flagsNlen, ref fDotted, ref ticksRemainder);
                // tq is the grid the remainder must fit: the smallest note, halved when dotted, or
                // a tuplet division of ticks per quarter. For example, 480 / 4 / 3 gives 40 for
                // triplets. The tests run in order, so 26 and up ends with the septuplet value.
                tq = Quantize.g_ticksMinNote;
                if (fDotted) tq = Quantize.g_ticksMinNote / 2;
                if ((m_nlenDur >= 14 && m_nlenDur < 20))    // triplets
                    tq = SeqMgr.TicksPerQNote() / (1 << (Quantize.g_nlenMinNote - 4)) / 3;
                if ((m_nlenDur >= 20))    // quintuplets
                    tq = SeqMgr.TicksPerQNote() / (1 << (Quantize.g_nlenMinNote - 4)) / 5;
                if ((m_nlenDur >= 26))    // septuplets
                    tq = SeqMgr.TicksPerQNote() / (1 << (Quantize.g_nlenMinNote - 4)) / 7;
                // Guards the modulo below against division by zero.
                if ((tq == 0)) tq = 1;
                // A remainder off the grid means the tuplet reading does not fit. The lookup then
                // retries with mask 16, which holds none of the tuplet bits 2, 4 or 8.
                if ((System.Math.Abs(ticksRemainder) % tq > 0)) {
                    m_nlenDur = m_quant.NoteLen(m_ticksDur, 16, ref fDotted, ref ticksRemainder);
                }

                // The stem option is hidden for a whole note, code 0.
                if ((m_nlenDur != 0 && (m_flagsIn & NOTEPROPSIN_NoStem) == 0)) 
                    SetOptionStemVisible(I_CheckStem2, true);
                else SetOptionStemVisible(I_CheckStem2, false);
                nlen = m_nlenDur;
                AsBase.UiCtrl.SetCheckBox(CheckDotted, fDotted);
                // The code range selects the tuplet entry. Below 7 it is Normal, or Duplet if
                // m_fDuplet. Below 20 it is triplet minus 14, below 26 quintuplet minus 20, and
                // otherwise septuplet minus 26. The remainder gives the note-value box.
                if ((nlen < 7)) {
                    if ((ComboTuplet.Items.Count > 0)) {
                        if ((m_fDuplet)) AsBase.UiCtrl.SetListIndexOfItemData(ComboTuplet, 2); 
                        else AsBase.UiCtrl.SetListIndexOfItemData(ComboTuplet, 0);
                    }

                }
                else if ((nlen < 20)) {
                        if ((ComboTuplet.Items.Count > 0)) 
                            AsBase.UiCtrl.SetListIndexOfItemData(ComboTuplet, 3);
                        // Codes 14 to 19 leave 0 to 5.
                        nlen = nlen - 14;
                    }
                    else if ((nlen < 26)) {
                            if ((ComboTuplet.Items.Count > 0)) 
                                AsBase.UiCtrl.SetListIndexOfItemData(ComboTuplet, 5);
                            nlen = nlen - 20;
                        }
                        else {
                            if ((ComboTuplet.Items.Count > 0)) 
                                AsBase.UiCtrl.SetListIndexOfItemData(ComboTuplet, 7);
                            nlen = nlen - 26;
                        }

                // Checks the box for the remaining code inside the suppressed state.
                SetDurCheck(nlen);
                m_fIgnoreEvents = fPrev;
            }

        }

        private void CmdRepeatDur_Click(object sender, System.EventArgs e) {
            // Reuses the duration from the last edit-form Apply for the current note.
            m_ticksDur = m_ticksDurPrevApply;
            TicksDurHasChanged();
            // If that differs from the note's starting duration, the staff is notified at once,
            // without pressing Apply.
            if ((EnableApplyIfAnyChanges())) NotifyClientOfChange();
        }

        private void CmdOK_Click(object sender, System.EventArgs e) {
            // Only the dialog's Apply can return true, so in the edit form this never closes a
            // window.
            if ((Apply() && DlgNoteProps.ActiveModal() != null)) DlgNoteProps.ActiveModal().Close();
        }

        private void CmdCancel_Click(object sender, System.EventArgs e) {
            // Recorded for callers, who read it through CancelPressed.
            m_fCancel = true;
            if ((IsDialog())) {
                if ((DlgNoteProps.ActiveModal() != null)) DlgNoteProps.ActiveModal().Close();
            }
            else {
                // In the edit form, Cancel has the staff re-read its values and disables Apply.
                // The small close box also toggles the note-properties view off.
                NotifyClientOfChange();
                if ((object)sender == (object)CmdCloseX) PageMgr.ToggleViewNoteProperties();
            }

        }

        /// <summary>
        /// Disposing with true releases the component container first; the finally block makes sure
        /// the base panel is disposed even if that throws.
        /// </summary>
        protected override void Dispose(bool b) {
            if (b) {
                try {
                    this.DisposeComponents();
                }
                finally {
                    base.Dispose(true);
                }
            }
            else base.Dispose(false);
        }

        /// <summary>
        /// Sets all index and flag constants before any instance is built, since AfterConstructed
        /// and Init depend on them.
        /// </summary>
        static NoteProps() {
            I_Check_Count = 16;
            I_CheckShiftFollowingNotes = 15;
            I_CheckStaccato = 14;
            I_CheckDotted = 13;
            I_Check64th = 12;
            I_Check32nd = 11;
            I_Check16th = 10;
            I_Check8th = 9;
            I_CheckQuarter = 8;
            I_CheckHalf = 7;
            I_CheckWhole = 6;
            I_Check_Stem_Count = 6;
            I_CheckImpliedAccidental = 5;
            I_CheckAltEnharmonic = 4;
            I_CheckEnharmonic = 3;
            I_CheckOtherClef = 2;
            I_CheckStem2 = 1;
            I_CheckStem1 = 0;
            NOTEPROPSOUT_FlagsEvChanged = 64;
            NOTEPROPSOUT_VolChanged = 32;
            NOTEPROPSOUT_PitchChanged = 16;
            NOTEPROPSOUT_StaccatoChanged = 8;
            NOTEPROPSOUT_ShiftFollowingNotes = 4;
            NOTEPROPSOUT_DurationChanged = 2;
            NOTEPROPSOUT_StartTimeChanged = 1;
            NOTEPROPSIN_OneClef = 256;
            NOTEPROPSIN_Percussion = 128;
            NOTEPROPSIN_MultipleNotesSelected = 64;
            NOTEPROPSIN_OneNoteSelected = 32;
            NOTEPROPSIN_NoDuration = 16;
            NOTEPROPSIN_NoShiftFollowing = 8;
            NOTEPROPSIN_NoPitch = 4;
            NOTEPROPSIN_NoStem = 2;
            NOTEPROPSIN_NoStaccato = 1;
            // Must follow the assignments of 64 and 32, because it ORs them together to make 96.
            NOTEPROPSIN_OneOrMoreNotesSelected = (NOTEPROPSIN_MultipleNotesSelected | NOTEPROPSIN_OneNoteSelected);
            m_pformActive = null;
        }
    }
}
