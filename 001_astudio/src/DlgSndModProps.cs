/*
 * A modal dialog that edits a sound module tool's note range, plus either its MIDI routing (synth,
 * bank/program, first channel, channel count) or a table giving an audio sample for each note.
 * ShowDlg copies the caller's values into fields, fills the controls and shows the form. Unless
 * the dialog is cancelled, it then writes the fields back and unloads samples that were queued
 * when the range shrank. UpdateFields is the shared refresh that the tab and note-range handlers
 * call; it rebuilds the selected tab and, on the samples tab, resizes the sample table through
 * SetSampRefSize. While the dialog is shown it is kept in a static field, so outside code can
 * forward MIDI note-ons and end-of-playback notices to it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace astudio
   {
   public partial class DlgSndModProps : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl ts;
		private System.Windows.Forms.TabPage tsMidi;
		private System.Windows.Forms.TabPage tsAudioSamples;
		private UiFrame1 FrameNoteRange;
		private UiFrame1 FrameSelSynth;
		private System.Windows.Forms.ComboBox NumChansCombo;
		private System.Windows.Forms.ComboBox ChanFirstCombo;
		private System.Windows.Forms.ComboBox ComboNoteLow;
		private System.Windows.Forms.ComboBox ComboNoteHigh;
		private System.Windows.Forms.Label InstrumentName;
		private System.Windows.Forms.Label BankName;
		private System.Windows.Forms.Label SynthName;
		private System.Windows.Forms.Label Label6;
		private System.Windows.Forms.Label Label4;
		private System.Windows.Forms.Label Label3;
		private System.Windows.Forms.Label Label2;
		private System.Windows.Forms.Label Label1;
		private System.Windows.Forms.Button OK;
		private System.Windows.Forms.Button Cancel;
		private System.Windows.Forms.Button Help;
		private System.Windows.Forms.Label labelLowestNote;
		private System.Windows.Forms.Label labelHighestNote;
		private System.Windows.Forms.Button CmdEditSamples;
		private UiFrame1 FrameCurSample;
		private System.Windows.Forms.Button CmdPlayItNow;
		private System.Windows.Forms.ComboBox ComboSamples;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ComboBox ComboNoteSample;
		private System.Windows.Forms.Label label5;
      private System.Windows.Forms.RadioButton Options_AllSynths;
      private System.Windows.Forms.RadioButton Options_DefaultSynth;
      private System.Windows.Forms.RadioButton Options_SpecificSynth;
      private System.ComponentModel.Container components = null;

      /// <summary>
      /// Indices of the two tab pages in ts; the selected tab also decides whether a sample table
      /// is kept at all.
      /// </summary>
      const int TAB_MIDI = 0;
      const int TAB_SAMPLES = 1;

      /// <summary>
      /// Set only for the span of ShowDialog inside ShowDlg, and null otherwise.
      /// </summary>
      static DlgSndModProps m_plgSndModPropsVisible;

      int m_iNoteLow;
      /// <summary>
      /// Count of notes in the range, kept at least 1, so the highest note is m_iNoteLow + m_cNotes
      /// - 1.
      /// </summary>
      int m_cNotes;
      bool m_fCancel;
      /// <summary>
      /// Reentrancy guard: UpdateFields sets combo selections that raise SelectedIndexChanged, and
      /// those handlers call UpdateFields again.
      /// </summary>
      bool m_fIgnoreEvents;
      int m_iSynth;
      int m_iBankProg;
      /// <summary>
      /// Zero-based index into ChanFirstCombo, whose items read 1 to 16.
      /// </summary>
      int m_iChan;
      /// <summary>
      /// Channel count; NumChansCombo is selected at index m_cChannels - 1.
      /// </summary>
      int m_cChannels;
      /// <summary>
      /// One entry per note, counted as an offset from m_iNoteLow, holding a sample index or -1 for
      /// none. Because entries are positional, moving the low note while keeping the count moves
      /// the same samples onto the new notes.
      /// </summary>
      int[] m_rgSampRef;
      /// <summary>
      /// Samples dropped by a shrinking range; they are unloaded only when the dialog closes
      /// without cancel.
      /// </summary>
      List<int> m_rgSampUnload = new List<int>();
      AsSample m_sampleCur;
      bool m_fPlaying;
      int m_iSampleCur;

      #region   Windows Form Designer generated code
		public DlgSndModProps()
		{
			//
			// Required for Windows Form Designer support
			//
         bool bSuccessInit = false;
         // If InitializeComponent or AfterConstructed throws, the form is disposed before the
         // exception propagates.
         try
         {
            InitializeComponent();
            AfterConstructed();
            bSuccessInit = true;
         }
         finally 
         {
            if (!bSuccessInit)
               base.Dispose(true);
         }
		}
      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
         if (disposing)
         {
            try
            {
               // The components container is released first, and the finally still runs the base
               // cleanup if that throws.
               DisposeComponents();
            }
            finally
            {
               base.Dispose(true);
            }
         }
         else
            base.Dispose(false);
      }
      private void DisposeComponents()
         {
         if (components != null)
            {
            components.Dispose();
            }
         }
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() 
        {
            this.ts = new System.Windows.Forms.TabControl();
            this.tsMidi = new System.Windows.Forms.TabPage();
            this.Options_AllSynths = new System.Windows.Forms.RadioButton();
            this.Options_DefaultSynth = new System.Windows.Forms.RadioButton();
            this.Options_SpecificSynth = new System.Windows.Forms.RadioButton();
            this.FrameSelSynth = new UiFrame1();
            this.NumChansCombo = new System.Windows.Forms.ComboBox();
            this.ChanFirstCombo = new System.Windows.Forms.ComboBox();
            this.InstrumentName = new System.Windows.Forms.Label();
            this.BankName = new System.Windows.Forms.Label();
            this.SynthName = new System.Windows.Forms.Label();
            this.Label6 = new System.Windows.Forms.Label();
            this.Label4 = new System.Windows.Forms.Label();
            this.Label3 = new System.Windows.Forms.Label();
            this.Label2 = new System.Windows.Forms.Label();
            this.Label1 = new System.Windows.Forms.Label();
            this.tsAudioSamples = new System.Windows.Forms.TabPage();
            this.FrameCurSample = new UiFrame1();
            this.CmdPlayItNow = new System.Windows.Forms.Button();
            this.ComboSamples = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.ComboNoteSample = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.CmdEditSamples = new System.Windows.Forms.Button();
            this.FrameNoteRange = new UiFrame1();
            this.labelHighestNote = new System.Windows.Forms.Label();
            this.labelLowestNote = new System.Windows.Forms.Label();
            this.ComboNoteLow = new System.Windows.Forms.ComboBox();
            this.ComboNoteHigh = new System.Windows.Forms.ComboBox();
            this.OK = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.Help = new System.Windows.Forms.Button();
            this.ts.SuspendLayout();
            this.tsMidi.SuspendLayout();
            this.FrameSelSynth.SuspendLayout();
            this.tsAudioSamples.SuspendLayout();
            this.FrameCurSample.SuspendLayout();
            this.FrameNoteRange.SuspendLayout();
            this.SuspendLayout();
            // 
            // ts
            // 
            this.ts.Controls.Add(this.tsMidi);
            this.ts.Controls.Add(this.tsAudioSamples);
            this.ts.Location = new System.Drawing.Point(3, 70);
            this.ts.Name = "ts";
            this.ts.SelectedIndex = 0;
            this.ts.Size = new System.Drawing.Size(343, 210);
            this.ts.TabIndex = 0;
            this.ts.SelectedIndexChanged += new System.EventHandler(this.ts_SelectedIndexChanged);
            // 
            // tsMidi
            // 
            this.tsMidi.Controls.Add(this.Options_AllSynths);
            this.tsMidi.Controls.Add(this.Options_DefaultSynth);
            this.tsMidi.Controls.Add(this.Options_SpecificSynth);
            this.tsMidi.Controls.Add(this.FrameSelSynth);
            this.tsMidi.Location = new System.Drawing.Point(4, 22);
            this.tsMidi.Name = "tsMidi";
            this.tsMidi.Size = new System.Drawing.Size(335, 184);
            this.tsMidi.TabIndex = 0;
            this.tsMidi.Text = "MIDI";
            // 
            // Options_AllSynths
            // 
            this.Options_AllSynths.Location = new System.Drawing.Point(5, 3);
            this.Options_AllSynths.Name = "Options_AllSynths";
            this.Options_AllSynths.Size = new System.Drawing.Size(309, 24);
            this.Options_AllSynths.TabIndex = 7;
            this.Options_AllSynths.Text = "Send output to all MIDI Ports";
            // 
            // Options_DefaultSynth
            // 
            this.Options_DefaultSynth.Location = new System.Drawing.Point(5, 22);
            this.Options_DefaultSynth.Name = "Options_DefaultSynth";
            this.Options_DefaultSynth.Size = new System.Drawing.Size(383, 24);
            this.Options_DefaultSynth.TabIndex = 8;
            this.Options_DefaultSynth.Text = "Send output to default synthesizer";
            // 
            // Options_SpecificSynth
            // 
            this.Options_SpecificSynth.Location = new System.Drawing.Point(5, 42);
            this.Options_SpecificSynth.Name = "Options_SpecificSynth";
            this.Options_SpecificSynth.Size = new System.Drawing.Size(372, 24);
            this.Options_SpecificSynth.TabIndex = 9;
            this.Options_SpecificSynth.Text = "Send output to a specific synthesizer";
            // 
            // FrameSelSynth
            // 
            this.FrameSelSynth.Controls.Add(this.NumChansCombo);
            this.FrameSelSynth.Controls.Add(this.ChanFirstCombo);
            this.FrameSelSynth.Controls.Add(this.InstrumentName);
            this.FrameSelSynth.Controls.Add(this.BankName);
            this.FrameSelSynth.Controls.Add(this.SynthName);
            this.FrameSelSynth.Controls.Add(this.Label6);
            this.FrameSelSynth.Controls.Add(this.Label4);
            this.FrameSelSynth.Controls.Add(this.Label3);
            this.FrameSelSynth.Controls.Add(this.Label2);
            this.FrameSelSynth.Controls.Add(this.Label1);
            this.FrameSelSynth.Location = new System.Drawing.Point(26, 60);
            this.FrameSelSynth.Name = "FrameSelSynth";
            this.FrameSelSynth.Size = new System.Drawing.Size(288, 121);
            this.FrameSelSynth.TabIndex = 6;
            this.FrameSelSynth.TabStop = false;
            // 
            // NumChansCombo
            // 
            this.NumChansCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.NumChansCombo.Location = new System.Drawing.Point(221, 90);
            this.NumChansCombo.Name = "NumChansCombo";
            this.NumChansCombo.Size = new System.Drawing.Size(55, 21);
            this.NumChansCombo.TabIndex = 10;
            // 
            // ChanFirstCombo
            // 
            this.ChanFirstCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ChanFirstCombo.Location = new System.Drawing.Point(81, 90);
            this.ChanFirstCombo.Name = "ChanFirstCombo";
            this.ChanFirstCombo.Size = new System.Drawing.Size(55, 21);
            this.ChanFirstCombo.TabIndex = 8;
            // 
            // InstrumentName
            // 
            this.InstrumentName.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.InstrumentName.Location = new System.Drawing.Point(81, 64);
            this.InstrumentName.Name = "InstrumentName";
            this.InstrumentName.Size = new System.Drawing.Size(195, 23);
            this.InstrumentName.TabIndex = 16;
            this.InstrumentName.Click += new System.EventHandler(this.InstrumentName_Click);
            // 
            // BankName
            // 
            this.BankName.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.BankName.Location = new System.Drawing.Point(81, 41);
            this.BankName.Name = "BankName";
            this.BankName.Size = new System.Drawing.Size(195, 23);
            this.BankName.TabIndex = 14;
            this.BankName.Click += new System.EventHandler(this.BankName_Click);
            // 
            // SynthName
            // 
            this.SynthName.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.SynthName.Location = new System.Drawing.Point(81, 16);
            this.SynthName.Name = "SynthName";
            this.SynthName.Size = new System.Drawing.Size(195, 23);
            this.SynthName.TabIndex = 12;
            this.SynthName.Click += new System.EventHandler(this.SynthName_Click);
            // 
            // Label6
            // 
            this.Label6.AutoSize = true;
            this.Label6.Location = new System.Drawing.Point(19, 71);
            this.Label6.Name = "Label6";
            this.Label6.Size = new System.Drawing.Size(56, 13);
            this.Label6.TabIndex = 15;
            this.Label6.Text = "Instrument";
            // 
            // Label4
            // 
            this.Label4.AutoSize = true;
            this.Label4.Location = new System.Drawing.Point(43, 42);
            this.Label4.Name = "Label4";
            this.Label4.Size = new System.Drawing.Size(32, 13);
            this.Label4.TabIndex = 13;
            this.Label4.Text = "Bank";
            // 
            // Label3
            // 
            this.Label3.AutoSize = true;
            this.Label3.Location = new System.Drawing.Point(14, 17);
            this.Label3.Name = "Label3";
            this.Label3.Size = new System.Drawing.Size(61, 13);
            this.Label3.TabIndex = 11;
            this.Label3.Text = "Synthesizer";
            // 
            // Label2
            // 
            this.Label2.AutoSize = true;
            this.Label2.Location = new System.Drawing.Point(145, 93);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(72, 13);
            this.Label2.TabIndex = 9;
            this.Label2.Text = "# of channels";
            // 
            // Label1
            // 
            this.Label1.AutoSize = true;
            this.Label1.Location = new System.Drawing.Point(8, 93);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(67, 13);
            this.Label1.TabIndex = 7;
            this.Label1.Text = "First channel";
            // 
            // tsAudioSamples
            // 
            this.tsAudioSamples.Controls.Add(this.FrameCurSample);
            this.tsAudioSamples.Controls.Add(this.CmdEditSamples);
            this.tsAudioSamples.Location = new System.Drawing.Point(4, 22);
            this.tsAudioSamples.Name = "tsAudioSamples";
            this.tsAudioSamples.Size = new System.Drawing.Size(335, 184);
            this.tsAudioSamples.TabIndex = 1;
            this.tsAudioSamples.Text = "Audio Samples";
            // 
            // FrameCurSample
            // 
            this.FrameCurSample.Controls.Add(this.CmdPlayItNow);
            this.FrameCurSample.Controls.Add(this.ComboSamples);
            this.FrameCurSample.Controls.Add(this.label7);
            this.FrameCurSample.Controls.Add(this.ComboNoteSample);
            this.FrameCurSample.Controls.Add(this.label5);
            this.FrameCurSample.Location = new System.Drawing.Point(14, 55);
            this.FrameCurSample.Name = "FrameCurSample";
            this.FrameCurSample.Size = new System.Drawing.Size(310, 89);
            this.FrameCurSample.TabIndex = 1;
            this.FrameCurSample.TabStop = false;
            this.FrameCurSample.Text = "Current Note";
            // 
            // CmdPlayItNow
            // 
            this.CmdPlayItNow.Enabled = false;
            this.CmdPlayItNow.Location = new System.Drawing.Point(109, 65);
            this.CmdPlayItNow.Name = "CmdPlayItNow";
            this.CmdPlayItNow.Size = new System.Drawing.Size(184, 22);
            this.CmdPlayItNow.TabIndex = 4;
            this.CmdPlayItNow.Text = "Play it now";
            this.CmdPlayItNow.UseVisualStyleBackColor = true;
            this.CmdPlayItNow.Click += new System.EventHandler(this.CmdPlayItNow_Click);
            // 
            // ComboSamples
            // 
            this.ComboSamples.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboSamples.FormattingEnabled = false;
            this.ComboSamples.Location = new System.Drawing.Point(109, 42);
            this.ComboSamples.Name = "ComboSamples";
            this.ComboSamples.Size = new System.Drawing.Size(184, 21);
            this.ComboSamples.TabIndex = 3;
            this.ComboSamples.SelectedIndexChanged += new System.EventHandler(this.ComboSamples_SelectedIndexChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(14, 45);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(79, 13);
            this.label7.TabIndex = 2;
            this.label7.Text = "Sample to play:";
            // 
            // ComboNoteSample
            // 
            this.ComboNoteSample.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboNoteSample.FormattingEnabled = false;
            this.ComboNoteSample.Location = new System.Drawing.Point(109, 18);
            this.ComboNoteSample.Name = "ComboNoteSample";
            this.ComboNoteSample.Size = new System.Drawing.Size(184, 21);
            this.ComboNoteSample.TabIndex = 1;
            this.ComboNoteSample.SelectedIndexChanged += new System.EventHandler(this.ComboNoteSample_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(14, 19);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(59, 13);
            this.label5.TabIndex = 0;
            this.label5.Text = "MIDI Note:";
            // 
            // CmdEditSamples
            // 
            this.CmdEditSamples.Location = new System.Drawing.Point(13, 14);
            this.CmdEditSamples.Name = "CmdEditSamples";
            this.CmdEditSamples.Size = new System.Drawing.Size(122, 25);
            this.CmdEditSamples.TabIndex = 0;
            this.CmdEditSamples.Text = "Edit Samples...";
            this.CmdEditSamples.UseVisualStyleBackColor = true;
            this.CmdEditSamples.Click += new System.EventHandler(this.CmdEditSamples_Click);
            // 
            // FrameNoteRange
            // 
            this.FrameNoteRange.Controls.Add(this.labelHighestNote);
            this.FrameNoteRange.Controls.Add(this.labelLowestNote);
            this.FrameNoteRange.Controls.Add(this.ComboNoteLow);
            this.FrameNoteRange.Controls.Add(this.ComboNoteHigh);
            this.FrameNoteRange.Location = new System.Drawing.Point(3, 3);
            this.FrameNoteRange.Name = "FrameNoteRange";
            this.FrameNoteRange.Size = new System.Drawing.Size(339, 65);
            this.FrameNoteRange.TabIndex = 6;
            this.FrameNoteRange.TabStop = false;
            this.FrameNoteRange.Text = "Notes range";
            // 
            // labelHighestNote
            // 
            this.labelHighestNote.AutoSize = true;
            this.labelHighestNote.Location = new System.Drawing.Point(124, 13);
            this.labelHighestNote.Name = "labelHighestNote";
            this.labelHighestNote.Size = new System.Drawing.Size(67, 13);
            this.labelHighestNote.TabIndex = 12;
            this.labelHighestNote.Text = "Highest note";
            // 
            // labelLowestNote
            // 
            this.labelLowestNote.AutoSize = true;
            this.labelLowestNote.Location = new System.Drawing.Point(126, 40);
            this.labelLowestNote.Name = "labelLowestNote";
            this.labelLowestNote.Size = new System.Drawing.Size(65, 13);
            this.labelLowestNote.TabIndex = 11;
            this.labelLowestNote.Text = "Lowest note";
            // 
            // ComboNoteLow
            // 
            this.ComboNoteLow.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboNoteLow.Location = new System.Drawing.Point(197, 37);
            this.ComboNoteLow.Name = "ComboNoteLow";
            this.ComboNoteLow.Size = new System.Drawing.Size(133, 21);
            this.ComboNoteLow.TabIndex = 10;
            this.ComboNoteLow.SelectedIndexChanged += new System.EventHandler(this.ComboNoteLow_SelectedIndexChanged);
            // 
            // ComboNoteHigh
            // 
            this.ComboNoteHigh.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboNoteHigh.Location = new System.Drawing.Point(197, 10);
            this.ComboNoteHigh.Name = "ComboNoteHigh";
            this.ComboNoteHigh.Size = new System.Drawing.Size(133, 21);
            this.ComboNoteHigh.TabIndex = 10;
            this.ComboNoteHigh.SelectedIndexChanged += new System.EventHandler(this.ComboNoteHigh_SelectedIndexChanged);
            // 
            // OK
            // 
            this.OK.Location = new System.Drawing.Point(109, 286);
            this.OK.Name = "OK";
            this.OK.Size = new System.Drawing.Size(75, 23);
            this.OK.TabIndex = 2;
            this.OK.Text = "OK";
            this.OK.Click += new System.EventHandler(this.OK_Click);
            // 
            // Cancel
            // 
            this.Cancel.Location = new System.Drawing.Point(271, 286);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(75, 23);
            this.Cancel.TabIndex = 1;
            this.Cancel.Text = "Cancel";
            this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // Help
            // 
            this.Help.Location = new System.Drawing.Point(190, 286);
            this.Help.Name = "Help";
            this.Help.Size = new System.Drawing.Size(75, 23);
            this.Help.TabIndex = 0;
            this.Help.Text = "Help";
            this.Help.Click += new System.EventHandler(this.Help_Click);
            // 
            // DlgSndModProps
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(354, 316);
            this.ControlBox = false;
            this.Controls.Add(this.OK);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.Help);
            this.Controls.Add(this.ts);
            this.Controls.Add(this.FrameNoteRange);
            this.AcceptButton = this.OK;
            this.CancelButton = this.Cancel;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgSndModProps";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Tool Properties";
            this.ts.ResumeLayout(false);
            this.tsMidi.ResumeLayout(false);
            this.FrameSelSynth.ResumeLayout(false);
            this.FrameSelSynth.PerformLayout();
            this.tsAudioSamples.ResumeLayout(false);
            this.FrameCurSample.ResumeLayout(false);
            this.FrameCurSample.PerformLayout();
            this.FrameNoteRange.ResumeLayout(false);
            this.FrameNoteRange.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
 #endregion
		/// <summary>
		/// Returns the dialog while ShowDlg has it on screen, and null at any other time.
		/// </summary>
		public static DlgSndModProps DlgSndModPropsVisible()
      {
		return m_plgSndModPropsVisible;
		}
		public bool ShowDlg(ref Int32 iSynth, ref Int32 iBankProg, ref Int32 iChan, ref Int32 cChannels,
         ref Int32 iNoteLow, ref Int32 cNotes,  ref int[] rgSampRef)
         {
         m_fPlaying = false;
         m_fIgnoreEvents = false;
         // The clone lets the caller's array stay untouched until OK, so a cancel leaves it as it
         // was.
         m_rgSampRef = (rgSampRef != null) ? (int[])rgSampRef.Clone() : null;
         // A queue left over from a cancelled earlier session is discarded here.
         m_rgSampUnload.Clear();
         m_iSynth = iSynth;
         m_iBankProg = iBankProg;
         m_iChan = iChan;
         m_cChannels = cChannels;
         m_iNoteLow = iNoteLow;
         m_cNotes = cNotes;
         ChordUtil.FillNoteNames(ComboNoteLow);
         ChordUtil.FillNoteNames(ComboNoteHigh);
         AsBase.UiCtrl.SetListIndexOfItemData(ComboNoteLow, iNoteLow);
         // High note is derived from the count, e.g. low 60 with 12 notes selects 71.
         AsBase.UiCtrl.SetListIndexOfItemData(ComboNoteHigh, cNotes+iNoteLow-1);
         // A non-null sample table opens the samples tab, which means the tool is treated as
         // sample-based.
         ts.SelectedIndex = (rgSampRef != null) ? TAB_SAMPLES : TAB_MIDI;
         UpdateFields();
         // so we can catch note-on events for sync
         MDI.SetTopLeftWithinMDI(this, 60, 105);
         m_plgSndModPropsVisible = this;
         m_fCancel = false;
         ShowDialog();
         m_plgSndModPropsVisible = null;
         if (!m_fCancel)
            {
            iSynth = m_iSynth;
            iBankProg = m_iBankProg;
            iChan = m_iChan;
            cChannels = m_cChannels;
            iNoteLow = m_iNoteLow;
            cNotes = m_cNotes;
            // Null when the MIDI tab was last refreshed, because SetSampRefSize discards the table
            // off the samples tab.
            rgSampRef = m_rgSampRef;
            foreach (int iSampleUnload in m_rgSampUnload)
               SampleMgr.UnloadSample(iSampleUnload);
            m_rgSampUnload.Clear();
            }
         return !m_fCancel;
         }
      /// <summary>
      /// Called from outside when a wave sample finishes, so the Play button and m_fPlaying return
      /// to idle.
      /// </summary>
      public void WaveSample_DonePlaying()
         {
         StopPlaying();
         }
      public void HandleMidiNoteOn(Int32 iNote)
         {
         // 1 is TAB_SAMPLES: a played note becomes the new low note while the range keeps its
         // width.
         if (ts.SelectedIndex == 1)
            {
            Int32 iNoteHigh = iNote + m_cNotes - 1;
            // The high note is clamped to 127, the top MIDI note, so the range can narrow. For
            // example, 12 notes starting at 120 gives 131, clamped to 127, and UpdateFields then
            // recomputes 8 notes.
            if (iNoteHigh > 127)
               iNoteHigh = 127;
            AsBase.UiCtrl.SetListIndexOfItemData(ComboNoteLow, iNote);
            AsBase.UiCtrl.SetListIndexOfItemData(ComboNoteHigh, iNoteHigh);
            UpdateFields();
            }
         }
      private void AfterConstructed()
         {
         LocalizeGen.LocalizeForm(this);
         m_sampleCur = null;
         }
      private void UpdateFields()
         {
         Int32 iNote;
         if (!m_fIgnoreEvents)
            {
            m_fIgnoreEvents = true;
            m_iNoteLow = AsBase.UiCtrl.ItemDataOfSelectedIndex(ComboNoteLow);
            int iNoteHigh = AsBase.UiCtrl.ItemDataOfSelectedIndex(ComboNoteHigh);
            // For example, low 60 and high 64 gives 5 notes; a high note below the low note is
            // forced to 1 note rather than a negative count.
            m_cNotes = 1 - m_iNoteLow + iNoteHigh;
            if (m_cNotes <= 0)
               m_cNotes = 1;
            if (ts.SelectedIndex == TAB_MIDI)
               {
               // synthesize options
               ChanFirstCombo.Items.Clear();
               NumChansCombo.Items.Clear();
               for (iNote = 1; iNote <= 16; iNote++)
                  {
                  AsBase.UiCtrl.CtrlAddItem(ChanFirstCombo, Convert.ToString(iNote));
                  AsBase.UiCtrl.CtrlAddItem(NumChansCombo, Convert.ToString(iNote));
                  }
               // Channel combos are refilled with 1 to 16 on every refresh and the stored indices
               // selected again.
               AsBase.UiCtrl.SetCtrlListIndex(ChanFirstCombo, m_iChan);
               AsBase.UiCtrl.SetCtrlListIndex(NumChansCombo, m_cChannels - 1);
               SetSynthBankProg(m_iSynth, m_iBankProg);
               // The radio choice is derived: synth -1 means all ports, the default synth with a
               // negative bank/program means default, and anything else means specific.
               if (m_iSynth == -1) // don't care 
                  Options_AllSynths.Checked = true;
               else if (m_iSynth == SynthMgr.GetDefaultSynth() && m_iBankProg < 0)
                  Options_DefaultSynth.Checked = true;
               else
                  Options_SpecificSynth.Checked = true;
               }
            else
               {
               Performer.ProgFileNeedsAName();    // have to have a name to update the progfile
               // Must run before the note list is refilled, so the table length matches the new
               // m_cNotes.
               SetSampRefSize();
               iNote = AsBase.UiCtrl.ItemDataOfSelectedIndex(ComboNoteHigh);
               // The note list covers only the current range, so its item data minus m_iNoteLow is
               // always a valid table offset.
               ChordUtil.FillNoteNames(ComboNoteSample, 0, 0, m_iNoteLow, m_cNotes);
               SampleMgr.FillSamples(ComboSamples, 1);
               // Selecting the low note raises ComboNoteSample_SelectedIndexChanged, which shows
               // that note's sample.
               AsBase.UiCtrl.SetListIndexOfItemData(ComboNoteSample, m_iNoteLow);
               }
            m_fIgnoreEvents = false;
            }
         }
      private void SetSampRefSize()
         {
         // One-to-One correspondence of m_rgSampRef and notes.
         // Unload any samples that are no longer being used
         Int32 iNoteOld, iNote, iSample;
         if (m_cNotes <= 0)
            m_cNotes = 1;
         // Leaving the samples tab throws the table away, so returning to it starts with every
         // note set to -1.
         if (ts.SelectedIndex != TAB_SAMPLES)
            {
            m_rgSampRef = null;
            return;
            }
         // With no table yet, every entry is treated as new, so the growth loop below fills all of
         // them with -1.
         if (m_rgSampRef == null)
            {
            m_rgSampRef = new Int32[m_cNotes];
            iNoteOld = 0;
            }
         else
            iNoteOld = m_rgSampRef.Length;
         iNote = iNoteOld;
         // When the range shrinks, samples held by the dropped entries are queued for unloading on
         // OK before the array is cut.
         if (iNoteOld > m_cNotes)
            {
            // free any samples that went out of scope.
            do
               {
               // The loop walks down from the old end to index m_cNotes. For example, old length 5
               // and new count 3 queues entries 4 and 3.
               --iNote;
               iSample = m_rgSampRef[iNote];
               if (iSample != -1)
                  m_rgSampUnload.Add(iSample);
               }
            while (iNote > m_cNotes);
            }
         int iLen = m_cNotes;
         if (iLen != iNoteOld)
            {
            // resize 
            Array.Resize(ref m_rgSampRef, iLen);
            }
         // Growth marks each added entry as -1 (no sample), e.g. 3 growing to 5 sets entries 3 and
         // 4.
         if (iNoteOld < m_cNotes)
            {
            do
               {
               m_rgSampRef[iNoteOld] = -1;
               ++iNoteOld;
               }
            while (iNoteOld < m_cNotes);
            }
         }
		#region Event Handlers
		private void ts_SelectedIndexChanged(object sender, System.EventArgs e)
      {
      UpdateFields();
      }
		private void ComboNoteHigh_SelectedIndexChanged(object sender, System.EventArgs e)
      {
      UpdateFields();
      }
		private void ComboNoteLow_SelectedIndexChanged(object sender, System.EventArgs e)
      {
      UpdateFields();
      }
      private void ComboNoteSample_SelectedIndexChanged(object sender, EventArgs e)
         {
         // sync audio sample to current note
         Int32 iNote = AsBase.UiCtrl.ItemDataOfSelectedIndex(ComboNoteSample) - m_iNoteLow;
         // Offsets outside the table are ignored, which covers an empty or stale note list.
         if (iNote >= 0 && iNote < m_cNotes)
            {
            Int32 iSample = m_rgSampRef[iNote];
            m_iSampleCur = iSample;
            // Selecting by item data raises ComboSamples_SelectedIndexChanged, which writes the
            // same value back and refreshes the play state.
            AsBase.UiCtrl.SetListIndexOfItemData(ComboSamples, iSample);
            }
         }
      private void ComboSamples_SelectedIndexChanged(object sender, System.EventArgs e)
         {
         // Resizes first, so the write below indexes a table of length m_cNotes.
         SetSampRefSize();
         Int32 iNote = AsBase.UiCtrl.ItemDataOfSelectedIndex(ComboNoteSample) - m_iNoteLow;
         if (iNote >= 0 && iNote < m_cNotes)
            {
            // List index 0 becomes -1, the no-sample value, and index n becomes sample n-1.
            m_rgSampRef[iNote] = ComboSamples.SelectedIndex - 1;
            Int32 iSample = m_rgSampRef[iNote];
            m_iSampleCur = iSample;
            m_sampleCur = (iSample != -1) ? SampleMgr.Sample(iSample) : null;
            // Play is enabled only when a real sample is chosen, which is what keeps m_sampleCur
            // non-null in CmdPlayItNow_Click.
            CmdPlayItNow.Enabled = (m_iSampleCur != -1);
            }
         }
		private void Cancel_Click(object sender, System.EventArgs e)
      {
      m_fCancel = true;
      Close();
      }
      private void Help_Click(object sender, EventArgs e)
         {
         PageMgr.ShowHtmlHelpInNewWindow("sndmod");
         }
		private void SynthName_Click(object sender, System.EventArgs e)
      {
      PromptSynthBankProg();
      }
		private void BankName_Click(object sender, System.EventArgs e)
      {
      PromptSynthBankProg();
      }
		private void InstrumentName_Click(object sender, System.EventArgs e)
      {
      PromptSynthBankProg();
      }
		private void PromptSynthBankProg()
      {
      DlgSelInstr dlg = new DlgSelInstr();
      MDI.SetTopLeftWithinMDI(dlg, SynthName);
      // The synth and bank/program fields are passed by reference, so the labels are redrawn from
      // them after a successful choice.
      if (dlg.ShowDlg(ref m_iSynth, ref m_iBankProg, -1, 0, "Select Synthesizer Instrument"))
         SetSynthBankProg(m_iSynth, m_iBankProg);
      }
		private void SetSynthBankProg(Int32 iSynth, Int32 iBankProg)
      {
      Int32 iBank = 0, iProg = 0;
      m_iSynth = iSynth;
      m_iBankProg = iBankProg;
      // The combined bank/program value is split so the bank label can be looked up by bank alone.
      TrkUtil.DecodeBankProg(iBankProg, ref iBank, ref iProg);
      AsBase.UiCtrl.SetCtrlCaption(SynthName, SynthMgr.GetSynthName(m_iSynth));
      AsBase.UiCtrl.SetCtrlCaption(BankName, SynthMgr.GetBankName(iSynth, iBank));
      AsBase.UiCtrl.SetCtrlCaption(InstrumentName, SynthMgr.GetBankProgName(iSynth, iBankProg));
      }
		private void Options_Click(object sender, System.EventArgs e)
      { // below comments assume SpecificSynth is clicked
      RadioButton ro = (RadioButton)sender;
      LogUtil1.LogControlClick(ro);
      // The synth frame is visible only for the specific-synth option.
      FrameSelSynth.Visible = (ro == Options_SpecificSynth ? true : false);
      if (Options_SpecificSynth.Checked)
         {
         Int32 iSynth = m_iSynth;
         // Switching to a specific synth needs concrete values: "all synths" (-1) becomes the
         // default synth with bank/program 0, and an unset bank/program becomes 0.
         if (iSynth == -1)
            SetSynthBankProg(SynthMgr.GetDefaultSynth(), 0);     // default synth
         else if (m_iBankProg == -1)
            SetSynthBankProg(iSynth, 0);
         // inherit first channel and number of channels.
         if (ChanFirstCombo.SelectedIndex < 0)
            AsBase.UiCtrl.SetCtrlListIndex(ChanFirstCombo, 0);
         // If there is no selection yet, the first channel and a single channel are chosen so the
         // stored values are never read from an empty combo.
         if (NumChansCombo.SelectedIndex < 0)
            AsBase.UiCtrl.SetCtrlListIndex(NumChansCombo, 0);
         }
      }
		private void StopPlaying()
      {
      RecPlay.StopButton();
      AsBase.UiCtrl.SetCtrlCaption(CmdPlayItNow, "Play");
      m_fPlaying = false;
      }
      #region Audio Sample Handlers
		private void CmdEditSamples_Click(object sender, System.EventArgs e)
      {
      DlgSamples.ShowDlgSamples(-1, false);
      SampleMgr.FillSamples(ComboSamples, 1);
      // After editing, the first sample is chosen only if none was current and at least one
      // exists.
      if (m_iSampleCur < 0 && SampleMgr.SampleCount() > 0)
         {
         // select the first sample
         m_iSampleCur = 0;
         AsBase.UiCtrl.SetListIndexOfItemData(ComboSamples, 0);
         }
      // Selecting the low note again syncs the sample combo with the per-note table after the list
      // was refilled.
      AsBase.UiCtrl.SetListIndexOfItemData(ComboNoteSample, m_iNoteLow);
      }
		private void CmdPlayItNow_Click(object sender, EventArgs e)
      {
      if (m_iSampleCur != -1)
         {
         // The same button toggles: a press while playing stops, and any other press starts the
         // current sample and relabels the button Stop.
         if (m_fPlaying)
            {
            StopPlaying();
            }
         else
            {
            m_sampleCur.Play();
            AsBase.UiCtrl.SetCtrlCaption(CmdPlayItNow, "Stop");
            m_fPlaying = true;
            }
         }
      }
      #endregion
      #endregion
      }
   }
