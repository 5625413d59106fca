/*
 * Holds the metronome's settings in static fields and edits them through a borderless form. A
 * packed bit field, m_flags, holds the mode: bit 1 audio, 2 silent when idle, 4 silent after
 * lead-in, 8 advanced panel, 256 on, 512 tick phase, 8192 VSTi, 16384 Wvm mix, 32768 lead-in in
 * progress. UpdateCtrls copies the state into the controls with m_fIgnoreEvents raised, and
 * ValidateValues reads it back, applies it and saves it to the registry. The static Start, Stop
 * and UpdateDevice methods pass the state to g.Midi through UpdateParms and UpdatePortMix.
 * HandleClick and Sync follow the ticks the device reports.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using IAddins;

using AsBase;
using AsNative;
using asUiCtrls;

namespace astudio
{
	public partial class Met : IAddins.IAsEditForm
	{

		/// <summary>
		/// Volume slider with a range of 0 to 127; its value becomes m_iVol in ValidateValues.
		/// </summary>
		public Slider SliderVol;
		private Button CmdAssignSynth;
		private Button CmdCreateClickTrack;
		private Button CmdAdvanced;
		private TextBox TextLeadInBeats;
		private ComboBox ComboChan;
		private ComboBox ComboNoteBeat;
		private ComboBox ComboNoteAccent;
		private ComboBox ComboNoteLeadin;
		private TextBox TextTempo;
		private CheckBox CheckOn;
		private CheckBox CheckSilentWhenNoPlayRec;
		private CheckBox CheckSilentAfterLeadIn;
		private Label Label6;
		private Label Label5;
		private Label Label3;
		private Label Label4;
		private Label LabelChan;
		private Label Label2;
		private Label Label1;
		private TabControl tabCtrl;
		private TabPage tabMidi;
		private TabPage tabAudio;
		private Label LabelMidi;
		private Label LabelAudio;
		private IContainer components;
		/// <summary>
		/// Registry value names. SZ_metNote stores the accent note and SZ_MetNA stores the beat
		/// note, and LoadSettings reads them back the same way.
		/// </summary>
		private static string SZ_metF = "metF";
		private static string SZ_metVol = "metVol";
		private static string SZ_metChan = "metChan";
		private static string SZ_metNote = "metNote";
		private static string SZ_MetIN = "MetIN";
		private static string SZ_MetNA = "MetNA";
		private static string SZ_MetDev = "MetDev";
		private static string SZ_MetBankProg = "MetBankProg";
		private static string SZ_MetLeadin = "MetLeadin";

		/// <summary>
		/// Milliseconds between clicks, set by UpdateParms; ClickTimes adds it to m_msecPrevClick
		/// to predict the next click.
		/// </summary>
		private static int m_msecInterval;

		/// <summary>
		/// Environment.TickCount at the last click the device reported, set by HandleClick.
		/// </summary>
		private static int m_msecPrevClick;

		/// <summary>
		/// Index of the synthesizer that plays MIDI clicks, or -1 when there is none; UpdatePortMix
		/// resets it to -1 when it is past SynthCount.
		/// </summary>
		private static int m_iSynth;

		/// <summary>
		/// Output latency in milliseconds that UpdatePortMix passes to SetMetDevice; it comes from
		/// the wave device in audio mode and from the synth otherwise.
		/// </summary>
		private static int m_msecLatency;

		/// <summary>
		/// Bank and program for the metronome synth; with -1, UpdateDevice sends no bank or program
		/// change.
		/// </summary>
		private static int m_iBankProg;

		/// <summary>
		/// MIDI channel for the clicks; Init sets it to 9.
		/// </summary>
		private static int m_iChan;

		private static int m_iNoteAccent;

		private static int m_iNoteLeadin;

		private static int m_iNoteBeat;

		/// <summary>
		/// Number of lead-in beats; the dialog accepts 0 to 10, and Sync skips the lead-in when it
		/// is 0 or less.
		/// </summary>
		private static int m_cTicksLeadin;

		private static int m_iVol;

		/// <summary>
		/// Packed mode bits read by the Is... accessors; SaveSettings and LoadSettings keep only
		/// the bits in AsK.MET_FLAGS_SaveInReg.
		/// </summary>
		private static int m_flags;
		/// <summary>
		/// Shown in the tempo box when the sequence tempo is not constant; ValidateValues skips
		/// tempo parsing while the box holds exactly this text.
		/// </summary>
		private static string C_NotConstant = "<not constant>";

		/// <summary>
		/// Size of the tap-tempo history in m_timeKey.
		/// </summary>
		private static int KEYTEMPO_COUNT = 4;

		private static bool m_fAdvancedSettings = false;
		/// <summary>
		/// If InitializeComponent or AfterConstructed throws, the finally block disposes the form
		/// before the exception leaves the constructor.
		/// </summary>
		public Met() : base()
		{
			bool fAfterConstructed = false;
			try
			{
				this.InitializeComponent();
				this.AfterConstructed();
				fAfterConstructed = true;
			}
			finally
			{
				if (! fAfterConstructed)
				{
					base.Dispose(true);
				}
			}
		}
		/// <summary>
		/// Releases the designer's component container; Dispose calls it.
		/// </summary>
		private void acot()
		{
			if (this.components != null)
			{
				this.components.Dispose();
			}
		}


		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			PageMgr.FormIsUnloaded(5);
			base.OnFormClosed(e);
		}

		/// <summary>
		/// Tap tempo: each space press records a time, and from the second press on the tempo is
		/// worked out from the stored taps. Taps at 0, 500 and 1000 ms, then a press at 1500, give
		/// J=3 and 3*60000/(1500-0) = 120 BPM. The division is done on integers before the result
		/// becomes a double.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (e.KeyChar == ' ')
			{
				int t;
				int J;
				double Tempo;

				if (this.TextTempo.Visible)
				{
					UiCtrl.SetCtrlFocus(this.TextTempo);
				}
				t = Environment.TickCount;
				// A gap of more than ten seconds since the newest tap starts a new measurement.
				if (t - this.m_timeKey[0] > 10000)
				{
					this.m_cKeyTempo = 0;
				}
				if (this.m_cKeyTempo > 0)
				{
					try
					{
						J = this.m_cKeyTempo;
						// J intervals lie between the oldest stored tap, m_timeKey[J-1], and now.
						// Two presses in the same millisecond divide by zero, and the catch then
						// sets 300.
						Tempo = J * 60000 / (t - this.m_timeKey[J - 1]);
						// A result below 4 or above 300 is replaced by 300.
						if (Tempo < 4 || Tempo > 300)
						{
							Tempo = 300;
						}
					}
					catch (Exception ex)
					{
						LogUtil.LogExceptionUlc(2, ex);
						Tempo = 300;
					}
					this.TextTempo.Text = Convert.ToString(Convert.ToInt16(Tempo));
					this.ValidateValues();
					// Capping the count at KEYTEMPO_COUNT-1 before the shift keeps index J inside
					// the four-slot array, so the oldest tap drops off.
					if (this.m_cKeyTempo >= KEYTEMPO_COUNT)
					{
						this.m_cKeyTempo = KEYTEMPO_COUNT - 1;
					}
					for (J = this.m_cKeyTempo; J >= 1; J--)
					{
						this.m_timeKey[J] = this.m_timeKey[J - 1];
					}
				}
				this.m_cKeyTempo += 1;
				this.m_timeKey[0] = t;
				e.Handled = true;
			}
			base.OnKeyPress(e);
		}

		/// <summary>
		/// Tap times from Environment.TickCount, newest at index 0.
		/// </summary>
		private int[] m_timeKey;
		private string m_strTempo;
		/// <summary>
		/// Re-entrancy guard for ValidateValues, which runs PageMgr.MyDoEvents and so can be
		/// re-entered by events raised during that call.
		/// </summary>
		private bool m_fInGetValuesFromDialog;
		/// <summary>
		/// Raised while code writes to controls, so their change handlers do not treat the new
		/// values as user edits. Callers save the old value and restore it, so nested uses keep the
		/// outer setting.
		/// </summary>
		private bool m_fIgnoreEvents;
		/// <summary>
		/// Sequence tempo in microseconds per quarter note, or -1 when the tempo is not constant.
		/// </summary>
		private int m_usecPerQNote;
		/// <summary>
		/// Number of taps stored in m_timeKey.
		/// </summary>
		private int m_cKeyTempo;

		/// <summary>
		/// Builds the layout. Most edit controls (tempo leave, lead-in leave, slider mouse-up, the
		/// three note combos and the channel combo) route to ValidateValues, and the check boxes
		/// and buttons have their own handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.CmdAssignSynth = new System.Windows.Forms.Button();
			this.TextLeadInBeats = new System.Windows.Forms.TextBox();
			this.CmdCreateClickTrack = new System.Windows.Forms.Button();
			this.ComboChan = new System.Windows.Forms.ComboBox();
			this.ComboNoteBeat = new System.Windows.Forms.ComboBox();
			this.ComboNoteAccent = new System.Windows.Forms.ComboBox();
			this.ComboNoteLeadin = new System.Windows.Forms.ComboBox();
			this.CheckOn = new System.Windows.Forms.CheckBox();
			this.CheckSilentWhenNoPlayRec = new System.Windows.Forms.CheckBox();
			this.CheckSilentAfterLeadIn = new System.Windows.Forms.CheckBox();
			this.SliderVol = new asUiCtrls.Slider();
			this.TextTempo = new System.Windows.Forms.TextBox();
			this.CmdAdvanced = new System.Windows.Forms.Button();
			this.Label6 = new System.Windows.Forms.Label();
			this.Label5 = new System.Windows.Forms.Label();
			this.Label3 = new System.Windows.Forms.Label();
			this.Label4 = new System.Windows.Forms.Label();
			this.LabelChan = new System.Windows.Forms.Label();
			this.Label2 = new System.Windows.Forms.Label();
			this.Label1 = new System.Windows.Forms.Label();
			this.tabCtrl = new System.Windows.Forms.TabControl();
			this.tabMidi = new System.Windows.Forms.TabPage();
			this.tabAudio = new System.Windows.Forms.TabPage();
			this.LabelMidi = new System.Windows.Forms.Label();
			this.LabelAudio = new System.Windows.Forms.Label();
			this.tabCtrl.SuspendLayout();
			this.tabMidi.SuspendLayout();
			this.tabAudio.SuspendLayout();
			this.SuspendLayout();
			// 
			// Label1
			// 
			this.Label1.Location = new System.Drawing.Point(70, 9);
			this.Label1.Name = "Label1";
			this.Label1.Size = new System.Drawing.Size(130, 17);
			this.Label1.TabStop = false;
			this.Label1.Text = "Tempo (beats per minute)";
			this.Label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// TextTempo
			// 
			this.TextTempo.Location = new System.Drawing.Point(218, 6);
			this.TextTempo.Name = "TextTempo";
			this.TextTempo.Size = new System.Drawing.Size(126, 20);
			this.TextTempo.TabIndex = 0;
			this.TextTempo.Leave += this.TextTempo_LostFocus;
			// 
			// Label6
			// 
			this.Label6.Location = new System.Drawing.Point(-33, 32);
			this.Label6.Name = "Label6";
			this.Label6.Size = new System.Drawing.Size(203, 17);
			this.Label6.TabStop = false;
			this.Label6.Text = "Number of lead-in beats";
			this.Label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// TextLeadInBeats
			// 
			this.TextLeadInBeats.Location = new System.Drawing.Point(218, 32);
			this.TextLeadInBeats.Name = "TextLeadInBeats";
			this.TextLeadInBeats.Size = new System.Drawing.Size(126, 20);
			this.TextLeadInBeats.TabIndex = 6;
			this.TextLeadInBeats.Leave += this.ValidateValues;
			// 
			// Label2
			// 
			this.Label2.Location = new System.Drawing.Point(45, 61);
			this.Label2.Name = "Label2";
			this.Label2.Size = new System.Drawing.Size(155, 17);
			this.Label2.TabStop = false;
			this.Label2.Text = "Metronome  Volume";
			this.Label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// SliderVol
			// 
			this.SliderVol.Location = new System.Drawing.Point(218, 61);
			this.SliderVol.Name = "SliderVol";
			this.SliderVol.Size = new System.Drawing.Size(126, 20);
			this.SliderVol.TabIndex = 1;
			this.SliderVol.AutoScale = false;
			this.SliderVol.BorderColor = System.Drawing.Color.DarkGray;
			this.SliderVol.Image = 0;
			this.SliderVol.Maximum = 127;
			this.SliderVol.Minimum = 0;
			this.SliderVol.Sensitivity = 0;
			this.SliderVol.Style = 0;
			this.SliderVol.MouseUp += this.ValidateValues;
			// 
			// CmdAdvanced
			// 
			this.CmdAdvanced.Location = new System.Drawing.Point(218, 95);
			this.CmdAdvanced.Name = "CmdAdvanced";
			this.CmdAdvanced.Size = new System.Drawing.Size(126, 25);
			this.CmdAdvanced.TabIndex = 10;
			this.CmdAdvanced.TabStop = false;
			this.CmdAdvanced.Text = "Advanced Settings >>";
			this.CmdAdvanced.UseVisualStyleBackColor = true;
			this.CmdAdvanced.Click += this.CmdAdvanced_Click;
			// 
			// CmdCreateClickTrack
			// 
			this.CmdCreateClickTrack.Location = new System.Drawing.Point(218, 125);
			this.CmdCreateClickTrack.Name = "CmdCreateClickTrack";
			this.CmdCreateClickTrack.Size = new System.Drawing.Size(126, 25);
			this.CmdCreateClickTrack.TabIndex = 11;
			this.CmdCreateClickTrack.Text = "Create Click Track...";
			this.CmdCreateClickTrack.UseVisualStyleBackColor = true;
			this.CmdCreateClickTrack.Click += this.CmdCreateClickTrack_Click;
			// 
			// CheckOn
			// 
			this.CheckOn.Checked = true;
			this.CheckOn.CheckState = System.Windows.Forms.CheckState.Checked;
			this.CheckOn.Location = new System.Drawing.Point(12, 87);
			this.CheckOn.Name = "CheckOn";
			this.CheckOn.Size = new System.Drawing.Size(200, 17);
			this.CheckOn.TabIndex = 7;
			this.CheckOn.Text = "Metronome is on";
			this.CheckOn.Click += this.CheckOn_Click;
			// 
			// CheckSilentWhenNoPlayRec
			// 
			this.CheckSilentWhenNoPlayRec.Checked = true;
			this.CheckSilentWhenNoPlayRec.CheckState = System.Windows.Forms.CheckState.Checked;
			this.CheckSilentWhenNoPlayRec.Location = new System.Drawing.Point(12, 110);
			this.CheckSilentWhenNoPlayRec.Name = "CheckSilentWhenNoPlayRec";
			this.CheckSilentWhenNoPlayRec.Size = new System.Drawing.Size(200, 17);
			this.CheckSilentWhenNoPlayRec.TabIndex = 8;
			this.CheckSilentWhenNoPlayRec.Text = "Silent when not playing or recording";
			this.CheckSilentWhenNoPlayRec.Click += this.CheckSilentWhenNoPlayRec_Click;
			// 
			// CheckSilentAfterLeadIn
			// 
			this.CheckSilentAfterLeadIn.Checked = true;
			this.CheckSilentAfterLeadIn.CheckState = System.Windows.Forms.CheckState.Checked;
			this.CheckSilentAfterLeadIn.Location = new System.Drawing.Point(11, 133);
			this.CheckSilentAfterLeadIn.Name = "CheckSilentAfterLeadIn";
			this.CheckSilentAfterLeadIn.Size = new System.Drawing.Size(200, 17);
			this.CheckSilentAfterLeadIn.TabIndex = 9;
			this.CheckSilentAfterLeadIn.Text = "Silent after lead-in beats";
			this.CheckSilentAfterLeadIn.Click += this.CheckSilentAfterLeadIn_Click;
			// 
			// tabCtrl
			// 
			this.tabCtrl.Controls.Add(this.tabMidi);
			this.tabCtrl.Controls.Add(this.tabAudio);
			this.tabCtrl.Location = new System.Drawing.Point(346, 6);
			this.tabCtrl.Name = "tabCtrl";
			this.tabCtrl.SelectedIndex = 0;
			this.tabCtrl.Size = new System.Drawing.Size(515, 200);
			this.tabCtrl.TabIndex = 12;
			this.tabCtrl.SelectedIndexChanged += this.tabCtrl_SelectedIndexChanged;
			// 
			// tabMidi
			// 
			this.tabMidi.Controls.Add(this.LabelMidi);
			this.tabMidi.Controls.Add(this.CmdAssignSynth);
			this.tabMidi.Controls.Add(this.ComboChan);
			this.tabMidi.Controls.Add(this.ComboNoteBeat);
			this.tabMidi.Controls.Add(this.ComboNoteAccent);
			this.tabMidi.Controls.Add(this.ComboNoteLeadin);
			this.tabMidi.Controls.Add(this.LabelChan);
			this.tabMidi.Controls.Add(this.Label4);
			this.tabMidi.Controls.Add(this.Label5);
			this.tabMidi.Controls.Add(this.Label3);
			this.tabMidi.Location = new System.Drawing.Point(4, 22);
			this.tabMidi.Name = "tabMidi";
			this.tabMidi.Padding = new System.Windows.Forms.Padding(3);
			this.tabMidi.Size = new System.Drawing.Size(507, 174);
			this.tabMidi.TabIndex = 0;
			this.tabMidi.Text = "MIDI";
			this.tabMidi.UseVisualStyleBackColor = true;
			// 
			// CmdAssignSynth
			// 
			this.CmdAssignSynth.Location = new System.Drawing.Point(10, 30);
			this.CmdAssignSynth.Name = "CmdAssignSynth";
			this.CmdAssignSynth.Size = new System.Drawing.Size(281, 25);
			this.CmdAssignSynth.TabIndex = 18;
			this.CmdAssignSynth.Text = "Change synthesizer, bank, program...";
			this.CmdAssignSynth.UseVisualStyleBackColor = true;
			this.CmdAssignSynth.Click += this.CmdAssignSynth_Click;
			// 
			// ComboChan
			// 
			this.ComboChan.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboChan.Location = new System.Drawing.Point(185, 67);
			this.ComboChan.Name = "ComboChan";
			this.ComboChan.Size = new System.Drawing.Size(267, 20);
			this.ComboChan.TabIndex = 2;
			this.ComboChan.SelectedIndexChanged += this.ValidateValues;
			// 
			// LabelChan
			// 
			this.LabelChan.Location = new System.Drawing.Point(7, 70);
			this.LabelChan.Name = "LabelChan";
			this.LabelChan.Size = new System.Drawing.Size(200, 17);
			this.LabelChan.TabStop = false;
			this.LabelChan.Text = "MIDI Channel for Metronome";
			// 
			// ComboNoteBeat
			// 
			this.ComboNoteBeat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboNoteBeat.Location = new System.Drawing.Point(185, 92);
			this.ComboNoteBeat.Name = "ComboNoteBeat";
			this.ComboNoteBeat.Size = new System.Drawing.Size(267, 20);
			this.ComboNoteBeat.TabIndex = 3;
			this.ComboNoteBeat.SelectedIndexChanged += this.ValidateValues;
			// 
			// ComboNoteAccent
			// 
			this.ComboNoteAccent.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboNoteAccent.Location = new System.Drawing.Point(185, 116);
			this.ComboNoteAccent.Name = "ComboNoteAccent";
			this.ComboNoteAccent.Size = new System.Drawing.Size(267, 20);
			this.ComboNoteAccent.TabIndex = 4;
			this.ComboNoteAccent.SelectedIndexChanged += this.ValidateValues;
			// 
			// ComboNoteLeadin
			// 
			this.ComboNoteLeadin.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboNoteLeadin.Location = new System.Drawing.Point(185, 140);
			this.ComboNoteLeadin.Name = "ComboNoteLeadin";
			this.ComboNoteLeadin.Size = new System.Drawing.Size(267, 20);
			this.ComboNoteLeadin.TabIndex = 5;
			this.ComboNoteLeadin.SelectedIndexChanged += this.ValidateValues;
			// 
			// Label5
			// 
			this.Label5.Location = new System.Drawing.Point(7, 95);
			this.Label5.Name = "Label5";
			this.Label5.Size = new System.Drawing.Size(179, 17);
			this.Label5.TabStop = false;
			this.Label5.Text = "MIDI Metronome Note";
			// 
			// Label3
			// 
			this.Label3.Location = new System.Drawing.Point(7, 119);
			this.Label3.Name = "Label3";
			this.Label3.Size = new System.Drawing.Size(203, 17);
			this.Label3.TabStop = false;
			this.Label3.Text = "MIDI Metronome Accent Note";
			// 
			// Label4
			// 
			this.Label4.Location = new System.Drawing.Point(7, 143);
			this.Label4.Name = "Label4";
			this.Label4.Size = new System.Drawing.Size(203, 17);
			this.Label4.TabStop = false;
			this.Label4.Text = "MIDI Metronome Lead-in Note";
			// 
			// tabAudio
			// 
			this.tabAudio.Controls.Add(this.LabelAudio);
			this.tabAudio.Location = new System.Drawing.Point(4, 22);
			this.tabAudio.Name = "tabAudio";
			this.tabAudio.Padding = new System.Windows.Forms.Padding(3);
			this.tabAudio.Size = new System.Drawing.Size(507, 174);
			this.tabAudio.TabIndex = 1;
			this.tabAudio.Text = "Audio";
			this.tabAudio.UseVisualStyleBackColor = true;
			// 
			// LabelMidi
			// 
			this.LabelMidi.AutoSize = true;
			this.LabelMidi.Location = new System.Drawing.Point(7, 7);
			this.LabelMidi.Name = "LabelMidi";
			this.LabelMidi.Size = new System.Drawing.Size(0, 13);
			this.LabelMidi.TabStop = false;
			// 
			// LabelAudio
			// 
			this.LabelAudio.AutoSize = true;
			this.LabelAudio.Location = new System.Drawing.Point(6, 9);
			this.LabelAudio.Name = "LabelAudio";
			this.LabelAudio.Size = new System.Drawing.Size(0, 13);
			this.LabelAudio.TabStop = false;
			// 
			// Met
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(631, 218);
			this.ControlBox = false;
			this.Controls.Add(this.tabCtrl);
			this.Controls.Add(this.TextLeadInBeats);
			this.Controls.Add(this.CmdCreateClickTrack);
			this.Controls.Add(this.CheckOn);
			this.Controls.Add(this.CheckSilentWhenNoPlayRec);
			this.Controls.Add(this.CheckSilentAfterLeadIn);
			this.Controls.Add(this.SliderVol);
			this.Controls.Add(this.TextTempo);
			this.Controls.Add(this.CmdAdvanced);
			this.Controls.Add(this.Label6);
			this.Controls.Add(this.Label2);
			this.Controls.Add(this.Label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Met";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.tabCtrl.ResumeLayout(false);
			this.tabMidi.ResumeLayout(false);
			this.tabMidi.PerformLayout();
			this.tabAudio.ResumeLayout(false);
			this.tabAudio.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Handles the flag bits in this order: 2 refreshes the controls and shows the form, 16
		/// validates, and 64 hides. Several bits can be combined in one call. The method returns
		/// true in every case.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override bool ShowHide(int flags)
		{
			PageMgr.DefaultCtlProperties(SliderVol, 0);
			if ((flags & 2) != 0) {
				this.UpdateCtrls();
				base.Show();
			}
			if ((flags & 16) != 0) {
				this.ValidateValues();
			}
			if ((flags & 64) != 0) {
				base.Hide();
			}
			return true;
		}

		/// <summary>
		/// While idle and with a constant tempo, refreshes the tempo box from the core. m_strTempo
		/// is kept equal to the text, so TextTempo_LostFocus sees no change and does not validate.
		/// </summary>
		public override void UpdatePosition([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool fForceTop)
		{
			// if playing or recording then don't check this
			if (! RecPlay.IsPlayingOrRecording() && this.m_usecPerQNote > 0) {
				string strT;
				bool fIgnoreEventsOld;

				strT = Convert.ToString(Core.TempoDisplayed());
				this.m_strTempo = strT;
				fIgnoreEventsOld = this.m_fIgnoreEvents;
				this.m_fIgnoreEvents = true;
				this.TextTempo.Text = strT;
				this.m_fIgnoreEvents = fIgnoreEventsOld;
			}
		}

		/// <summary>
		/// Reloads every control from the sequence tempo and the static fields, with events
		/// suppressed. A non-constant tempo shows C_NotConstant, and the tap-tempo count is reset.
		/// </summary>
		public void UpdateCtrls()
		{
			int iTab;

			// get the state
			this.m_usecPerQNote = SeqMgr.TempoUsecPerQnote();
			// if not const then fix this
			if ( ! SeqMgr.IsTempoConst()) {
				this.m_usecPerQNote = -1;
			}
			if (SynthMgr.SynthCount() == 0) {
				m_iSynth = -1;
			}
			this.m_cKeyTempo = 0;
			if (this.m_usecPerQNote > 0) {
				this.m_strTempo = Convert.ToString(Core.TempoDisplayed());
			} else {
				this.m_strTempo = C_NotConstant;
			}

			bool fIgnoreEvents;
			fIgnoreEvents = this.m_fIgnoreEvents;
			this.m_fIgnoreEvents = true;

			// The selected tab mirrors the audio bit; with m_fIgnoreEvents raised,
			// tabCtrl_SelectedIndexChanged skips its Stop.
			iTab = IsUsingAudio() ? 1 : 0;
			this.tabCtrl.SelectedIndex = iTab;
			UiCtrl.SetCheckBox(this.CheckOn, IsOn());
			UiCtrl.SetCheckBox(this.CheckSilentWhenNoPlayRec, SilentWhenNoPlayRec());
			UiCtrl.SetCheckBox(this.CheckSilentAfterLeadIn, SilentAfterLeadIn());

			this.TextTempo.Text = this.m_strTempo;
			this.SliderVol.Value = m_iVol;

			// Audio and VSTi modes have no lead-in, so the box is disabled; ValidateValues then
			// leaves m_cTicksLeadin unchanged.
			if (IsUsingAudioOrVstI()) {
				this.TextLeadInBeats.Text = "Always 0 for audio/vst";
				this.TextLeadInBeats.Enabled = false;
			} else {
				this.TextLeadInBeats.Text = Convert.ToString(m_cTicksLeadin);
				this.TextLeadInBeats.Enabled = true;
				TextLeadInBeats.SelectionLength = 100;
			}
			this.TextTempo.SelectionLength = 100;

			// The channel list is refilled before the item whose data matches m_iChan is selected.
			SynthMgr.FillChanList(this.ComboChan, 0);
			UiCtrl.SetListIndexOfItemData(this.ComboChan, m_iChan);

			this.LabelAudio.Text = "Ticks generated by device: " + Wvm.WaveNameOutCur();
			this.UpdateSynth();
			this.m_fIgnoreEvents = fIgnoreEvents;

			// The two silence options are shown only while the metronome is on.
			bool fEnable = UiCtrl.TestCheckBox(this.CheckOn);
			this.CheckSilentWhenNoPlayRec.Visible = fEnable;
			this.CheckSilentAfterLeadIn.Visible = fEnable;
		}

		/// <summary>
		/// Sets the colour, localizes the form, allocates the tap history and restores the advanced
		/// panel from flag bit 8. It returns early if the application is already past its running
		/// state.
		/// </summary>
		private void AfterConstructed()
		{
			byte fAdvanced;
			Color bkgndColor = g.Core.BackColor;
			this.BackColor = bkgndColor;
			if (g.State() > g.GSTATE_Running) {
				ErrMgr.DebugAssertFalseUlc(1479);		//Shutdown on startup
				return;
			}
			LocalizeGen.LocalizeForm(this);
			m_timeKey = new int[KEYTEMPO_COUNT];
			fAdvanced = (byte)((m_flags >> 3) & 1);
			this.SetAdvanced(fAdvanced != 0);
			PageMgr.CheckCursor(this.CheckOn);
			PageMgr.CheckCursor(this.CheckSilentWhenNoPlayRec);
			PageMgr.CheckCursor(this.CheckSilentAfterLeadIn);
			this.m_fIgnoreEvents = false;
		}

		/// <summary>
		/// Refills the three note lists with the drum names of the current synth and bank, and
		/// reselects the stored notes. It then calls SynthAudioChanged so the port matches the
		/// synth.
		/// </summary>
		private void UpdateSynth()
		{
			ISynth pSynth;
			bool fIgnoreEvents = this.m_fIgnoreEvents;
			this.m_fIgnoreEvents = true;
			this.LabelMidi.Text = "Ticks generated by synthesizer: " + SynthMgr.GetSynthName(m_iSynth);
			pSynth = SynthMgr.SynthOfIndex(m_iSynth);
			SynthMgr.FillDrumNames(this.ComboNoteBeat, pSynth, m_iBankProg, true);
			SynthMgr.FillDrumNames(this.ComboNoteAccent, pSynth, m_iBankProg, true);
			SynthMgr.FillDrumNames(this.ComboNoteLeadin, pSynth, m_iBankProg, true);

			UiCtrl.SetListIndexOfItemData(this.ComboNoteBeat, m_iNoteBeat);
			UiCtrl.SetListIndexOfItemData(this.ComboNoteAccent, m_iNoteAccent);
			UiCtrl.SetListIndexOfItemData(this.ComboNoteLeadin, m_iNoteLeadin);
			this.m_fIgnoreEvents = fIgnoreEvents;

			SynthAudioChanged();
		}

		/// <summary>
		/// Shows or hides the tab control and the click-track button and sets the toggle caption
		/// from a resource. It stores the choice in flag bit 8, so the choice persists through
		/// SaveSettings when that bit is in the saved mask.
		/// </summary>
		private void SetAdvanced([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool fAdvanced)
		{
			this.tabCtrl.Visible = fAdvanced;
			if (fAdvanced) {
				Localize1.SetCtrlCaptionIds(this.CmdAdvanced, 464);
			} else {
				Localize1.SetCtrlCaptionIds(this.CmdAdvanced, 465);
			}
			this.CmdCreateClickTrack.Visible = fAdvanced;
			SetMetFlagTo(8, fAdvanced);
		}

		/// <summary>
		/// Adapters that let mouse and ordinary events share the parameterless ValidateValues.
		/// </summary>
		private void ValidateValues(object sender, MouseEventArgs e)
		{
			this.ValidateValues();
		}

		private void ValidateValues(object sender, System.EventArgs e)
		{
			this.ValidateValues();
		}

		/// <summary>
		/// Reads the controls back into the static settings, applies the tempo, updates the device
		/// and saves the registry values. It returns true when it is ignoring events, false when
		/// re-entered or when an input is invalid, and otherwise whether everything was committed.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		private bool ValidateValues()
		{
			int cTicksLeadin;
			int usecPerQNote;
			int fUpdate = 0;
			bool fValid = true;
			bool retval = false;

			if (this.m_fIgnoreEvents || g.State() != g.GSTATE_Running) {
				return true;
			}
			if (this.m_fInGetValuesFromDialog) {
				return false;
			}
			this.m_fInGetValuesFromDialog = true;

			// A tempo the core rejects moves focus to the box and stops the commit; an accepted
			// tempo refreshes m_usecPerQNote and the position display.
			if (string.Compare(this.TextTempo.Text, C_NotConstant) != 0) {
				if (g.Core.SetTempoString(this.TextTempo.Text)) {
					this.m_usecPerQNote = SeqMgr.TempoUsecPerQnote();
					PosMgr.UpdatePosition(false);
				} else {
					if (this.TextTempo.Visible) {
						this.ActiveControl = TextTempo;
					}
					fValid = false;
				}
			}

			cTicksLeadin = m_cTicksLeadin;
			if (fValid) {
				// A full restart is chosen only when the metronome is on, in audio or VSTi mode,
				// with bit 4096 set, not on the Wvm mix, and with a changed volume. Every other
				// change goes through UpdateDevice.
				if (IsOn() && IsUsingAudioOrVstI() && (m_flags & 4096) != 0 &&
					(! IsUsingWvmPMix()) && (m_iVol != this.SliderVol.Value)) {
					fUpdate = 1;		//not using PMix AND chng in volume
				} else {
					fUpdate = 0;		//not playing w/ PMix or no chng in vol
				}

				m_iVol = this.SliderVol.Value;
				m_iChan = UiCtrl.ItemDataOfSelectedIndex(this.ComboChan);
				m_iNoteBeat = UiCtrl.ItemDataOfSelectedIndex(this.ComboNoteBeat);
				m_iNoteAccent = UiCtrl.ItemDataOfSelectedIndex(this.ComboNoteAccent);
				m_iNoteLeadin = UiCtrl.ItemDataOfSelectedIndex(this.ComboNoteLeadin);
				if (TextLeadInBeats.Enabled) {
					// Lead-in is limited to 0 to 10; a negative result is treated as invalid and
					// focus moves to the box.
					cTicksLeadin = (int) UiPrompt.ValidNumber(this.TextLeadInBeats.Text, 0, 10);
					if (cTicksLeadin < 0) {
						if (TextLeadInBeats.Visible) {
							UiCtrl.SetCtrlFocus(TextLeadInBeats);
						}
						fValid = false;
					}
				}
			}

			// Settings are committed only when both the tempo and the lead-in passed.
			if (fValid) {
				m_cTicksLeadin = cTicksLeadin;

				usecPerQNote = this.m_usecPerQNote;
				if (usecPerQNote > 0) {
					g.Core.SetTempo(usecPerQNote, false);
				}
				if (fUpdate != 0) {
					Stop();
					Start();
				} else {
					UpdateDevice();
				}

				RegUtilAs.SetRegSetting(SZ_MetDev, SynthMgr.GetSynthName(m_iSynth));
				RegUtilAs.SetRegSettingLong(SZ_MetBankProg, m_iBankProg);
				RegUtilAs.SetRegSettingLong(SZ_MetLeadin, m_cTicksLeadin);
				RegUtilAs.SetRegSettingLong(SZ_metVol, m_iVol);
				RegUtilAs.SetRegSettingLong(SZ_metChan, m_iChan);
				RegUtilAs.SetRegSettingLong(SZ_MetIN, m_iNoteLeadin);
				RegUtilAs.SetRegSettingLong(SZ_metNote, m_iNoteAccent);
				RegUtilAs.SetRegSettingLong(SZ_MetNA, m_iNoteBeat);

				retval = true;
			}

			// Events are pumped before the guard is cleared, so any ValidateValues call they
			// trigger returns false at once.
			PageMgr.MyDoEvents();
			this.m_fInGetValuesFromDialog = false;

			return retval;
		}

		/// <summary>
		/// Switching tabs switches between audio and MIDI clicks. The metronome is stopped, bit 1
		/// is set from the tab, and the metronome is restarted if it was on, so the new device
		/// takes over.
		/// </summary>
		private void tabCtrl_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			sbyte fAudio;
			bool wasOn = IsOn();
			if (! this.m_fIgnoreEvents) {
				Stop();
			}
			fAudio = (sbyte)(this.tabCtrl.SelectedIndex == 1 ? 1 : 0);
			SetMetFlagTo(1, fAudio != 0);
			if (wasOn) {
				Start();
			}
			this.UpdateCtrls();
		}

		private void CmdCreateClickTrack_Click(object sender, System.EventArgs e)
		{
			CreateClickTrack();
		}

		/// <summary>
		/// The dialog works on local copies, so a cancel leaves m_iSynth and m_iBankProg unchanged.
		/// An accepted choice stops the metronome, reloads the note lists and restarts it if it was
		/// on.
		/// </summary>
		private void CmdAssignSynth_Click(object sender, System.EventArgs e)
		{
			int iSynth;
			int iBankProg;
			DlgSelInstr Dlg;
			bool fOn;

			iSynth = m_iSynth;
			iBankProg = m_iBankProg;
			Dlg = new DlgSelInstr();
			MDI.SetTopLeftWithinMDI(Dlg, this);
			if (Dlg.ShowDlg(ref iSynth, ref iBankProg, -1, 2, RsrcUtl.StringRsrc0(463))) {
				m_iSynth = iSynth;
				m_iBankProg = iBankProg;
				fOn = IsOn();
				Stop();
				this.UpdateSynth();
				if (fOn) {
					Start();
				}
				this.UpdateCtrls();
			}
		}

		/// <summary>
		/// Inverts flag bit 8, applies it, then asks the MDI frame to lay out again because the
		/// form's content changes.
		/// </summary>
		private void CmdAdvanced_Click(object sender, System.EventArgs e)
		{
			byte fAdvanced;

			fAdvanced = (byte)(~(m_flags >> 3) & 1);
			this.SetAdvanced(fAdvanced != 0);
			MDI.LayoutForms();
		}


		/// <summary>
		/// Starts or stops the metronome from the box, then refreshes the controls so the silence
		/// options show or hide.
		/// </summary>
		private void CheckOn_Click(object sender, System.EventArgs e)
		{
			if (UiCtrl.TestCheckBox(this.CheckOn)) {
				Start();
			} else {
				Stop();
			}
			this.UpdateCtrls();
		}

		private void CheckSilentWhenNoPlayRec_Click(object sender, System.EventArgs e)
		{
			SetMetFlagTo(2, UiCtrl.TestCheckBox(this.CheckSilentWhenNoPlayRec));
			this.ValidateValues();
		}

		private void CheckSilentAfterLeadIn_Click(object sender, System.EventArgs e)
		{
			SetMetFlagTo(4, UiCtrl.TestCheckBox(this.CheckSilentAfterLeadIn));
			this.ValidateValues();
		}

		/// <summary>
		/// Validates only when the text differs from what was last put in the box.
		/// </summary>
		private void TextTempo_LostFocus(object sender, System.EventArgs e)
		{
			if (! this.m_fIgnoreEvents && this.m_strTempo != this.TextTempo.Text) {
				this.ValidateValues();
			}
		}

		/// <summary>
		/// Bit 256 means the metronome is on.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool IsOn()
		{
			return (m_flags >> 8 & 1) != 0;
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool IsUsingAudio()
		{
			return (m_flags & 1) != 0;
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool IsUsingVstI()
		{
			return (m_flags >> 13 & 1) != 0;
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool IsUsingAudioOrVstI()
		{
			return (m_flags & 8193) != 0;
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool IsUsingWvmPMix()
		{
			return (m_flags >> 14 & 1) != 0;
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool SilentWhenNoPlayRec()
		{
			return (m_flags >> 1 & 1) != 0;
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool SilentAfterLeadIn()
		{
			return (m_flags >> 2 & 1) != 0;
		}

		/// <summary>
		/// True only when both the on bit 256 and the tick-phase bit 512 are set.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool IsOnRightTick()
		{
			return (m_flags & 768) == 768;
		}

		/// <summary>
		/// Bit 32768 is set by Sync while the lead-in countdown runs.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool IsSyncOnStack()
		{
			return (m_flags >> 15 & 1) != 0;
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool LoadedAudio()
		{
			return (m_flags >> 11 & 1) != 0;
		}

		public static int Vol()
		{
			return m_iVol;
		}

		public static int MsecLatency()
		{
			return m_msecLatency;
		}

		public static int StateFlags()
		{
			return m_flags;
		}

		/// <summary>
		/// Default settings: volume 96, channel 9, notes 62, 75 and 42, and 2 lead-in beats. All
		/// flags are cleared, so the metronome starts off, and UpdateDevice then only stops the
		/// MIDI metronome.
		/// </summary>
		public static void Init()
		{
			m_flags = 0;
			m_iVol = 96;
			m_iChan = 9;
			m_iNoteBeat = 62;
			m_iNoteAccent = 75;
			m_iNoteLeadin = 42;
			m_cTicksLeadin = 2;
			UpdateDevice();
		}

		public static void SaveSettings()
		{
			RegUtilAs.SetRegSettingLong(SZ_metF,AsK.MET_FLAGS_SaveInReg&m_flags);
		}

		public static void LoadSettings()
		{
			// Only the bits in the save mask are restored; the other bits start from zero.
			m_flags = RegUtilAs.GetRegSettingLong(SZ_metF,m_flags)&AsK.MET_FLAGS_SaveInReg;
			m_iVol = RegUtilAs.GetRegSettingLong(SZ_metVol, m_iVol);
			m_iChan = RegUtilAs.GetRegSettingLong(SZ_metChan, m_iChan);
			// Lead-in falls back to 2 rather than to the current value.
			m_cTicksLeadin = RegUtilAs.GetRegSettingLong(SZ_MetLeadin, 2);
			m_iNoteAccent = RegUtilAs.GetRegSettingLong(SZ_metNote, m_iNoteAccent);
			m_iNoteLeadin = RegUtilAs.GetRegSettingLong(SZ_MetIN, m_iNoteLeadin);
			m_iNoteBeat = RegUtilAs.GetRegSettingLong(SZ_MetNA, m_iNoteBeat);

			// A stored synth name is turned into an index. If there is no stored name, m_iSynth
			// keeps its current value, and -1 falls back to the default synth with no bank or
			// program.
			string sz = RegUtilAs.GetRegSetting(SZ_MetDev);
			if ( ! string.IsNullOrEmpty(sz)) {
				m_iSynth = SynthMgr.SynthOfName(sz);
			}
			if (m_iSynth == -1) {
				m_iSynth = SynthMgr.GetDefaultSynth();
				m_iBankProg = -1;
			} else {
				m_iBankProg = RegUtilAs.GetRegSettingLong(SZ_MetBankProg, -1);
			}
			SynthAudioChanged();
		}

		/// <summary>
		/// Start and Stop toggle only when the state differs, so calling either one twice is
		/// harmless.
		/// </summary>
		public static void Start()
		{
			if (! IsOn()) {
				ToggleStartStop();
			}
		}

		public static void Stop()
		{
			if (IsOn()) {
				ToggleStartStop();
			}
		}

		/// <summary>
		/// Clears the tick phase so each run starts from the same phase, then reopens the port,
		/// reprograms the device and redraws the indicator.
		/// </summary>
		public static void ToggleStartStop()
		{
			m_flags = m_flags ^ 256;		//toggle the flag
			m_flags = m_flags &~ 512;
			SynthAudioChanged();
			UpdateDevice();
			g.Core.MetronomeDraw();
		}

		/// <summary>
		/// Runs the MIDI lead-in countdown when playback starts at position zero. The loop runs
		/// m_cTicksLeadin+1 times. For 4 beats, the images are 29, 30, 13, 12, 11: beats 3 and up
		/// alternate 29 and 30 by parity, and the last three count down from 13.
		/// </summary>
		public static void Sync()
		{
			int i;
			int iImg;
			int fFlagsTick;

			if ( ! IsOn()) { return; }

			if (IsUsingAudioOrVstI()) {
				METSTATE_TYPE t;
				// Audio and VSTi clicks have no lead-in; the wave state is set straight away, as
				// WAVE while MIDI is already playing and START_WAVE otherwise.
				t = RecPlay.IsPlayingMidi() ? METSTATE_TYPE.WAVE : METSTATE_TYPE.START_WAVE;
				g.Midi.SetMetState((int) t);
				return;
			}

			if (PosMgr.ClkPosTicks() > 0 || m_cTicksLeadin <= 0) {
				return;
			}
			m_flags = m_flags | 32768;
			g.Midi.SetMetState((int) METSTATE_TYPE.LEADIN);
			for (i = m_cTicksLeadin; i >= 0; i--) {
				iImg = i < 3 ? i + 11 : (i & 1) + 29;
				g.Core.MetronomeDrawImg(iImg);
				//we want to wait for this tick to have finished
				//detect this by change in Ticking flag
				//but also stop waiting if playing or recording stops
				fFlagsTick = m_flags & 768;
				// The snapshot always matches just after it is taken, so this waits until
				// HandleClick flips bit 512 or playback and recording stop.
				if (fFlagsTick == (m_flags & 768)){
					while (RecPlay.IsPlayingOrRecording()){
						PageMgr.MyDoEvents();
						if (fFlagsTick != (m_flags & 768)){
							break;
						}
					}
				}
			}
			g.Core.MetronomeDraw();
			// Once bit 32768 is cleared, UpdateParms sees silent-after-lead-in with no lead-in
			// running and sends volume 0.
			m_flags = m_flags &~ 32768;
			if (SilentAfterLeadIn()) {
				UpdateDevice();
			}
		}

		//Rtas stuff
		public static void RtasChange([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool fOpen)
		{
			// Acts only when the metronome is on and bit 4096 is set (4352). Opening reapplies the
			// device with bit 65536 set only for that call; closing stops the MIDI metronome.
			if ((m_flags & 4352) == 4352) {
				if (fOpen) {
					m_flags = m_flags | 65536;
					UpdateDevice();
					m_flags = m_flags &~ 65536;
				} else {
					StopMidiMet();
				}
			}
		}

		public static void StartPlaying()
		{
			if (IsOn()) {
				if (IsUsingAudioOrVstI()) {
					Wvm.InvalidateWaveMix();
				}
				// Passing true skips the silence rules, so playback starts at the full metronome
				// volume.
				UpdateParms(true);
				g.Midi.SetMetState((int) METSTATE_TYPE.WAVE);
			}
		}

		public static void SetSilentWhenNoPlayRec([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool fSilent)
		{
			SetMetFlagTo(2, fSilent);
			UpdateDevice();
		}

		/// <summary>
		/// Adds the metronome to an audio mixer. Bit 16384 records whether the mixer is the Wvm
		/// one; when that changes, the port mix is rebuilt and a failure returns false. The result
		/// is true if any click source was added, or if a multitimbral VSTi already plays the port.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool PrepareToMixAudio(AsNative.Mix pMix, int cAudioVolumeUnits)
		{
			int hr = 0;
			bool retval = false;

			if (IsOn()) {
				int iPortSynth;
				int iwave;
				int iVol;
				bool fWvmPMix;

				fWvmPMix = pMix == Wvm.PMix();
				if (fWvmPMix != IsUsingWvmPMix()) {
					m_flags = m_flags ^ 16384;
					if (! fWvmPMix) {
						m_flags = m_flags | 65536;
					}
					hr = UpdatePortMix();
					m_flags = m_flags &~ 65536;
					if (hr < 0) {
						return false;
					}
				}
				if (IsUsingAudio()) {
					if (LoadAudio()) {
						// The three click waves start at Wvm.g_iwaveMet0. Each is added at
						// cAudioVolumeUnits*63, given pan 64 and volume m_iVol, and registered
						// with g.Midi by index. Each is then scheduled with int.MaxValue. Only the
						// hr of the last wave is logged.
						for (iwave = 0; iwave <= 2; iwave++) {
							AsNative.ISrcWave wave;
							wave = (AsNative.ISrcWave) Wvm.Wave(Wvm.g_iwaveMet0 + iwave);
							int packedEvent;
							hr = pMix.AddWave2(wave, cAudioVolumeUnits * 63, 0, out packedEvent, out iVol, 0);

							if (hr == AsK.HRESULT_S_OK) {
								hr = Wvm.SetMixPanVol(pMix, iVol, 64, m_iVol);
							}
							if (hr == AsK.HRESULT_S_OK) {
								hr = g.Midi.SetMetWave(iwave, packedEvent);
							}
							if (hr == AsK.HRESULT_S_OK) {
								hr = pMix.AddEvent(packedEvent, int.MaxValue);
							}
							if (hr == AsK.HRESULT_S_OK) {
								retval = true;
							}
						}
						LogUtil1.LogEntryCoded(40, 2, hr, retval);
					}
				} else if (IsUsingVstI()) {
					iPortSynth = SynthMgr.PortOfSynth(m_iSynth);
					AsNative.IVstEffect pVstEffect;
					pVstEffect = SynthMgr.VstOfPort(iPortSynth);
					if (pVstEffect != null) {
						if (Wvm.TrackAlreadyBeingPlayedByMultitimbralVsti(pVstEffect, iPortSynth)) {
							retval = true;
						} else {
							AsNative.ISrcWave pWaveVsti;

							pWaveVsti = (AsNative.ISrcWave) pVstEffect;
							if (pWaveVsti != null) {
								hr = pWaveVsti.SetFormat((short) Wvm.WaveOutChannels(), Wvm.SamplesPerSec(), (short)Wvm.WaveOutBitsPerSample(), 0);
								if (hr == AsK.HRESULT_S_OK) {
									int packedEvent;
									double dblSec;
									// The division is an integer division. At 44100 samples per
									// second it gives 48695 seconds, or a duration of 2147449500
									// samples, which stays below int.MaxValue.
									dblSec = 2147483637 / Wvm.SamplesPerSec();
									pVstEffect.SetDuration((int)(Wvm.SamplesPerSec() * dblSec));

									hr = pMix.AddWave2(pWaveVsti, (int) (cAudioVolumeUnits * 63), 0, out packedEvent, out iVol, 0);

									if (hr == AsK.HRESULT_S_OK) {
										hr = Wvm.SetMixPanVol(pMix, iVol, 64, m_iVol);
									}
									if (hr == AsK.HRESULT_S_OK) {
										retval = true;
									}
								}
							}
						}
					}
					LogUtil1.LogEntryCoded(40, 3, hr, retval);
				}
			}
			return retval;
		}

		// returns 75 percent of m_iVol because we don't want to add a full-scale metronome track on top of the already present tracks
		public static int VolumeUnits()
		{
			// For volume 96 this gives 72; the result is 0 when the metronome is off or uses
			// neither audio nor VSTi.
			return IsOn() && ((m_flags & 8193) != 0) ? (m_iVol * 3 / 4) : 0;
		}

		/// <summary>
		/// Next click is predicted as the last click plus one interval.
		/// </summary>
		public static void ClickTimes(ref int msecClickPrev, ref int msecClickNext)
		{
			msecClickPrev = m_msecPrevClick;
			msecClickNext = m_msecInterval + m_msecPrevClick;
		}

		/// <summary>
		/// Reprograms the metronome from the current settings. It stops the MIDI metronome first
		/// and goes no further unless the metronome is on. It then sends the parameters, the port
		/// and mixer, and the run state. A failure is shown through ErrMgr. A MIDI synth with a
		/// valid index and a bank/program then gets the program change on m_iChan.
		/// </summary>
		public static void UpdateDevice()
		{
			int hr;

			if (g.Seq == null || g.Midi == null || g.Tracks == null)
			{ return; }
			StopMidiMet();
			if ( ! IsOn()) { return; }

			hr = UpdateParms(false);

			if (hr == AsK.HRESULT_S_OK) {
				hr = UpdatePortMix();
				if (hr == AsK.HRESULT_S_OK) {
					if (Profile.IsLoggingActive()) {
						LogUtil1.LogEntryCoded(40, 1, m_flags, m_iVol, m_iSynth, m_iChan,
							m_iNoteAccent);
					}
					hr = g.Midi.SetMetState((IsUsingWvmPMix() && RecPlay.IsPlayingMidi()) ? (int) METSTATE_TYPE.WAVE : (int) METSTATE_TYPE.START_WAVE);
				}
			}
			if (hr != AsK.HRESULT_S_OK) {
				ErrMgr.MsgIfHresult(hr);
				return;
			}

			if (! IsUsingAudio() && m_iSynth >= 0 && m_iSynth < SynthMgr.SynthCount() && m_iBankProg != -1) {
				int iPort, iMidiPortIndex;
				iPort = SynthMgr.PortOfSynth(m_iSynth);
				iMidiPortIndex = -1;
				SynthMgr.MidiOutBankProg(iPort, m_iChan, m_iBankProg, 0, ref iMidiPortIndex);
				if (iMidiPortIndex != -1) {
					SynthMgr.MidiOutStop(iMidiPortIndex);
				}
			}
		}

		/// <summary>
		/// Applies device changes while keeping the on/off state.
		/// </summary>
		public static void UpdateDeviceWithRestart()
		{
			bool fOn;
			fOn = IsOn();
			Stop();
			UpdateDevice();
			if (fOn) {
				Start();
			}
		}

		/// <summary>
		/// Records the time of the click the device reported and flips bit 512, which Sync waits
		/// on. While recording, it refreshes the position text, except during a lead-in countdown.
		/// </summary>
		public static void HandleClick()
		{
			// We just got a click from the device
			if (IsOn()) {
				m_msecPrevClick = Environment.TickCount;
				m_flags = m_flags ^ 512;
				g.Core.MetronomeDraw();
				if ( ! IsSyncOnStack() && RecPlay.IsRecordingMoreThanVu()) {
					g.Core.UpdatePosText();
				}
			}
		}

		/// <summary>
		/// Prompts for a length, appends a track on the metronome synth and fills it with
		/// whole-beat notes. An empty answer, a parse result of -1 or a failed insert ends the
		/// method with no change.
		/// </summary>
		public static void CreateClickTrack()
		{
			string sz;
			int Dur;
			int Track;
			string Default;
			long lDur;
			int LenBeat;
			int MaxBeats;
			int iBeat;
			int Note;

			Default = "Enter duration of new track in " + SeqMgr.TimeUnitsNameCur(false);
			if ((SeqMgr.TimeUnits() == 0) || (SeqMgr.TimeUnits() == 2)) {
				Default = Default + ", e.g. 20:0:0";
			}
			sz = DlgMsg.InputBox(Default);
			if (string.IsNullOrEmpty(sz)) {
				return;
			}
			lDur = SeqMgr.ParseTime(sz, 0, true, true);
			if (lDur == -1) {
				return;
			}
			Dur = (int) lDur;

			if (SeqMgr.InsertTrack(1) == false ) {
				return ;
			}
			Track = g.Tracks.Count();
			TrkUtil.SetTrackSynth(Track, m_iSynth);
			TrkUtil.SetTrackAttr(Track, 0, "Click track");
			// Beat length follows the time signature's denominator: 480 ticks per quarter with a
			// denominator of 8 gives 240 ticks.
			LenBeat = SeqMgr.TicksPerQNote() * 4 / SeqMgr.g_tsDenominator;

			MaxBeats = 0;
			iBeat = 0;
			// MaxBeats counts down so the first beat of each bar uses the accent note. With a
			// numerator of 3, the notes run accent, beat, beat, accent. Each note-off falls on the
			// next note-on tick, and a partial final beat is left out.
			while (iBeat + LenBeat <= Dur) {
				Note = m_iNoteBeat;
				MaxBeats = MaxBeats - 1;
				if (MaxBeats < 0) {
					Note = m_iNoteAccent;
					MaxBeats = SeqMgr.g_tsNumerator - 1;
				}
				TrkUtil.InsertMidiEvent(Track, iBeat, 0x9000, m_iChan, Note, 127);
				iBeat = LenBeat + iBeat;
				TrkUtil.InsertMidiEvent(Track, iBeat, 0x8000, m_iChan, Note, 127);
			}
			Core.FileTrackListChanged();
		}

		/// <summary>
		/// Works out the port for the current mode: -2 for audio, otherwise the synth's port with
		/// bit 8192 set when it is a VSTi. Bit 4096 is set unless the port is -1. The port is
		/// opened when the metronome is on or the port is -1, and closed otherwise; opening with -1
		/// clears 4096 again.
		/// </summary>
		public static void SynthAudioChanged()
		{
			int iPort;

			bool fOldVsti = false;
			if (IsUsingAudio()) {
				iPort = -2;
			} else {
				iPort = SynthMgr.PortOfSynth(m_iSynth);
				SynthMgr.GetMidiOutPort(iPort);
				fOldVsti = DXUtil.PortIsVstI(iPort);
			}
			SetMetFlagTo(8192, fOldVsti);
			if (iPort != -1) {
				m_flags = m_flags | 4096;
			}
			if (IsOn() || iPort == -1) {
				Rtas.OpenPortForMet(iPort);
				if (iPort == -1) {
					m_flags = m_flags &~ 4096;
				}
			} else {
				Rtas.ClosePortForMet();
			}
		}

		private static int UpdatePortMix()
		{
			int retval = AsK.HRESULT_S_OK;
			MidiOutPort pPortOut;
			AsNative.Mix pPMix;

			// A synth index past the end is reset to -1 and the metronome stopped, and 0 is
			// returned without touching the device.
			if (Met.m_iSynth >= SynthMgr.SynthCount()) {
				Met.m_iSynth= -1;
				Met.Stop();
				return 0;
			}

			pPortOut = null;
			pPMix = null;
			int iPort;
			iPort = SynthMgr.PortOfSynth(Met.m_iSynth);
			Met.m_msecLatency = 0;
			if (IsUsingAudio()) {
				Met.m_msecLatency = Latency.DevGetWaveOutLatency();
			} else {
				pPortOut = SynthMgr.GetMidiOutPort(iPort);
				if (Met.m_iSynth >= 0) {
					Met.m_msecLatency = SynthMgr.SynthOfIndex(Met.m_iSynth).MsecLatency;
				}
			}
			// A mixer is passed only in audio or VSTi mode, the Wvm one when bit 16384 is set,
			// else the Rtas one if Rtas uses a mix.
			if (IsUsingAudioOrVstI()) {
				if (IsUsingWvmPMix()) {
					pPMix = Wvm.PMix();
				} else if (Rtas.IsUsingPMix()) {
					pPMix = Rtas.PMix();
				}
			}
			retval = g.Midi.SetMetDevice(pPortOut, pPMix, Met.m_msecLatency);
			return retval;
		}

		//This updates values that might have changed in between uses of the metronome
		private static int UpdateParms([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool fStartingToPlay)
		{
			int iVol;
			int cDenom = 0;
			int inumer = 0;
			double usecPerQ;
			double unitsPerMin;

			usecPerQ = SeqMgr.TempoUsecPerQnote();
			double timeLengthTotal;
			timeLengthTotal = usecPerQ * SeqMgr.TicksPerQNote();
			Met.m_msecInterval = (int) (timeLengthTotal / (g.Seq.TimeDivision * 1000d));

			unitsPerMin = Core.BeatsPerMinOfBeatsPerQNote(SeqMgr.TempoBPQ());
			if (unitsPerMin > 0) {
				Met.m_msecInterval = (int) (60000 / unitsPerMin);
			}

			if (Core.TrackActive() >= 1 && Core.TrackActive() <= g.Tracks.Count()) {
				TrkUtil.TrackTimeSigMin(Core.TrackActive(), 0, ref inumer, ref cDenom);
				if (inumer != 0 && cDenom != 4 && cDenom != 0) {
					Met.m_msecInterval = (Met.m_msecInterval << 2) / cDenom;
				}
			}

			iVol = Met.m_iVol;
			if ( ! fStartingToPlay) {
				if (RecPlay.IsPlayingOrRecording()) {
					// While playing or recording, the clicks are silenced when
					// silent-after-lead-in is set and no lead-in is running (bits 4 and 32768 give
					// 4).
					if ((m_flags & 32772) == 4) {
						iVol = 0;
					}
				} else { // Not playing / recording
					// When idle, the clock is synced to the current sample position, and
					// silent-when-idle sends volume 0.
					if (IsOn()) {
						// only set clock param if metronome is in use
						g.HSnd.ClockSetParam(4, PosMgr.GetPosSample());
					}
					if (SilentWhenNoPlayRec()) {
						iVol = 0;
					}
				}
			}
			return g.Midi.SetMetParms((short) m_iChan, (short) iVol, (short) m_cTicksLeadin, (short) m_iNoteLeadin, (short) m_iNoteAccent, (short) m_iNoteBeat);
		}

		/// <summary>
		/// Clears the masked bits and sets them again only when f is true; the mask may span
		/// several bits.
		/// </summary>
		private static void SetMetFlagTo(int flagMask, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool f)
		{
			m_flags = m_flags &~ flagMask;
			if (f) {
				m_flags = m_flags | flagMask;
			}
		}

		/// <summary>
		/// Tells the MIDI engine to stop metronome output if it exists.
		/// </summary>
		private static void StopMidiMet()
		{
			if (g.Midi != null) {
				g.Midi.SetMetState((int) METSTATE_TYPE.STOP);
			}
		}

		/// <summary>
		/// On explicit disposal, the component container is released before the base disposal,
		/// which the finally block makes sure runs.
		/// </summary>
		protected override void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool b)
		{
			if (b) {
				try {
					this.acot();
				} finally {
					base.Dispose(true);
				}
			} else {
				base.Dispose(false);
			}
		}
	}
}
