/*
 * Lets the user pick a kind of MIDI event, fill in its parameters and insert it into a given track
 * at a given time. ShowDlg loads the track's state, fills the event, SysEx category and channel
 * combos, then shows the form modally. ComboEvent_SelectedIndexChanged shows the one parameter
 * frame that fits the chosen event and resizes the form around it. CmdOk_Click checks the SysEx
 * text, the time and the numeric value in that order, saves the chosen event id, and then inserts
 * a SysEx, program change, tempo, meta, channel or start/stop/continue event before closing.
 * Static fields carry the meta checkbox, the SysEx category and the one-time prompt flag from one
 * dialog instance to the next.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using AsNative;

using AsBase;

namespace astudio
{
	public class DlgEvNew: Form
	{
		/// <summary>
		/// Item data for ComboSysexCategory; the last chosen value is kept in m_iSysexCategory.
		/// </summary>
		private const int SysExCat_GenMidi = 0;
		private const int SysExCat_Yamaha = 1;
		private const int SysExCat_Custom = 2;

		/// <summary>
		/// Item data for ComboSysexKind under the Yamaha category;
		/// ComboSysexKind_SelectedIndexChanged maps each value to a fixed byte string.
		/// </summary>
		private const int SysEx_Yamaha_XgOn = 0;
		private const int SysEx_Yamaha_XgWorksOn = 1;
		private const int SysEx_Yamaha_XgReset = 2;
		private const int SysEx_Yamaha_SetVariationSystem = 3;

		// event ids as listed in the event combo
		private const int EV_TEMPO = -2;
		private const int EV_PITCHBEND = -3;
		private const int EV_CHANNEL_KEYPRESSURE = -4;
		private const int EV_SYSTEM_EXCLUSIVE = -5;
		private const int EV_PROGRAMCHANGE = -6;
		private const int EV_MIDI_START = -7;
		private const int EV_MIDI_STOP = -8;
		private const int EV_MIDI_CONTINUE = -9;
		/// <summary>
		/// Meta ids run contiguously from EV_META_FIRST to EV_META_LAST, and both ends are included
		/// in the range tests.
		/// </summary>
		private const int EV_META_LAST = -10;
		private const int EV_META_FIRST = -43;

		// meta type = META_TYPE_BASE - event id
		private const int META_TYPE_BASE = 0xFEF6;
		/// <summary>
		/// Worked through META_TYPE_BASE, id -10 gives 0xFEF6 + 10 = 0xFF00, id -42 gives 0xFF20
		/// and id -43 gives 0xFF21. These three are the meta types that take a number instead of
		/// text.
		/// </summary>
		private const int META_SEQUENCE_NUMBER = 0xFF00;
		private const int META_MIDI_CH_PREFIX = 0xFF20;
		private const int META_MIDI_PORT = 0xFF21;

		/// <summary>
		/// Status values with a zero low byte; the channel is passed separately to
		/// TrkUtil.InsertMidiEvent1.
		/// </summary>
		private const int STATUS_CONTROL_CHANGE = 0xB000;
		private const int STATUS_CHANNEL_PRESSURE = 0xD000;
		private const int STATUS_PITCH_BEND = 0xE000;
		private const int STATUS_SYSEX = 0xF000;
		private const int STATUS_START = 0xFA00;
		private const int STATUS_CONTINUE = 0xFB00;
		private const int STATUS_STOP = 0xFC00;

		#region Fields

		private CheckBox CheckAllCtrls;
		private TextBox TimeOfEvent;
		private ComboBox ComboEvent;
		private Button CmdCancel;
		private Button CmdOk;
		private Label Label1;
		private Label Label4;
		private ToolTip ToolTip1;
		private UiFrame1 FrameMisc;
		private UiFrame1 FrameProgChange;
		private UiFrame1 Frame1StrArg;
		private UiFrame1 FrameTempo;
		private UiFrame1 FrameSysEx;
		private TextBox SysExclText;
		private ComboBox ComboSysexCategory;
		private ComboBox ComboSysexKind;
		private Label LabelKind;
		private Label Parm2Label;
		private TextBox Parm2;
		private Label LabelChan;
		private CheckBox CheckCurValue;
		private ComboBox ComboChan;
		private UiFrame1 groupBox1;
		private IContainer components;
		private CheckBox CheckMeta;
		private TextBox Text1StrArg;
		private Label labelTempoWarn;
		private Label label3;
		private TextBox TextBeatsPerMin;
		private Button CmdChange;
		private Label LabelBankProgCur;
		private Label LabelBankProgPrompt;
		private Label label6;
		private Label label5;
		private Label LabelSysEx;

		/// <summary>
		/// Static fields outlive a single dialog, so these values persist for the rest of the
		/// process.
		/// </summary>
		private static bool m_fIncludeMetaEvents = false;
		/// <summary>
		/// Set as soon as the prompt is first shown, so the prompt appears at most once per
		/// process.
		/// </summary>
		private static bool m_fAlreadyPromptedThisSession = false;
		/// <summary>
		/// Cleared by ShowDlg each time; CmdOk_Click sets it for pitch bend, tempo and controller
		/// events.
		/// </summary>
		private static bool m_fPromptForProMix;
		private static int m_iSysexCategory = SysExCat_Custom;

		/// <summary>
		/// The one parameter frame shown, or null for start/stop/continue. CmdOk_Click chooses its
		/// insertion path by comparing against this field.
		/// </summary>
		private GroupBox m_pFrameVisible;
		private bool m_fCancel;
		/// <summary>
		/// True while ShowDlg fills the controls, so that CheckFullList_Click neither writes the
		/// registry bit nor refills the list.
		/// </summary>
		private bool m_fIgnoreEvents;
		/// <summary>
		/// Decided in ComboEvent_SelectedIndexChanged and read by CmdOk_Click.
		/// </summary>
		private bool m_fCheckVisible;
		private bool m_fParm2Visible;
		private bool m_fPitchBendVisible;
		private int m_iTrack;
		private ITrack m_trk;
		/// <summary>
		/// Starts as the track's current bank/program; DlgSelInstr may replace it through ref in
		/// CmdChange_Click.
		/// </summary>
		private int m_iBankProg;
		/// <summary>
		/// Filled by Sysex.ParseSysExclusive in CmdOk_Click, and used only when the SysEx frame is
		/// shown.
		/// </summary>
		private string m_strParmSysExclusive;

		#endregion Fields

		#region Methods

		public DlgEvNew()
		{
			InitializeComponent();

			// Localization runs after the designer code, so it sees every control and its text.
			AfterConstructed();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			this.CheckAllCtrls = new CheckBox();
			this.TimeOfEvent = new TextBox();
			this.ComboEvent = new ComboBox();
			this.CmdCancel = new Button();
			this.CmdOk = new Button();
			this.Label1 = new Label();
			this.Label4 = new Label();
			this.ToolTip1 = new ToolTip(this.components);
			this.CheckMeta = new CheckBox();
			this.FrameSysEx = new UiFrame1();
			this.LabelSysEx = new Label();
			this.SysExclText = new TextBox();
			this.ComboSysexCategory = new ComboBox();
			this.ComboSysexKind = new ComboBox();
			this.LabelKind = new Label();
			this.FrameMisc = new UiFrame1();
			this.Parm2Label = new Label();
			this.Parm2 = new TextBox();
			this.LabelChan = new Label();
			this.CheckCurValue = new CheckBox();
			this.ComboChan = new ComboBox();
			this.Frame1StrArg = new UiFrame1();
			this.Text1StrArg = new TextBox();
			this.FrameTempo = new UiFrame1();
			this.labelTempoWarn = new Label();
			this.label3 = new Label();
			this.TextBeatsPerMin = new TextBox();
			this.FrameProgChange = new UiFrame1();
			this.CmdChange = new Button();
			this.LabelBankProgCur = new Label();
			this.LabelBankProgPrompt = new Label();
			this.label5 = new Label();
			this.label6 = new Label();
			this.FrameSysEx.SuspendLayout();
			this.FrameMisc.SuspendLayout();
			this.Frame1StrArg.SuspendLayout();
			this.FrameTempo.SuspendLayout();
			this.FrameProgChange.SuspendLayout();
			this.SuspendLayout();
			// 
			// CheckAllCtrls
			// 
			this.CheckAllCtrls.Location = new Point(83, 61);
			this.CheckAllCtrls.Name = "CheckAllCtrls";
			this.CheckAllCtrls.Size = new Size(203, 17);
			this.CheckAllCtrls.TabIndex = 10;
			this.CheckAllCtrls.Text = "Include all controller events";
			this.ToolTip1.SetToolTip(this.CheckAllCtrls, "Leave unchecked for the most common events");
			this.CheckAllCtrls.Click += new EventHandler(this.CheckFullList_Click);
			// 
			// TimeOfEvent
			// 
			this.TimeOfEvent.Location = new Point(83, 12);
			this.TimeOfEvent.Name = "TimeOfEvent";
			this.TimeOfEvent.Size = new Size(211, 20);
			this.TimeOfEvent.TabIndex = 3;
			// 
			// ComboEvent
			// 
			this.ComboEvent.DropDownStyle = ComboBoxStyle.DropDownList;
			this.ComboEvent.Location = new Point(83, 38);
			this.ComboEvent.Name = "ComboEvent";
			this.ComboEvent.Size = new Size(211, 21);
			this.ComboEvent.TabIndex = 2;
			this.ComboEvent.SelectedIndexChanged += new EventHandler(this.ComboEvent_SelectedIndexChanged);
			// 
			// CmdCancel
			// 
			this.CmdCancel.DialogResult = DialogResult.Cancel;
			this.CmdCancel.Location = new Point(300, 510);
			this.CmdCancel.Name = "CmdCancel";
			this.CmdCancel.Size = new Size(58, 25);
			this.CmdCancel.TabIndex = 1;
			this.CmdCancel.Text = "Cancel";
			this.CmdCancel.Click += new EventHandler(this.CmdCancel_Click);
			// 
			// CmdOk
			// 
			this.CmdOk.Location = new Point(236, 510);
			this.CmdOk.Name = "CmdOk";
			this.CmdOk.Size = new Size(58, 25);
			this.CmdOk.TabIndex = 0;
			this.CmdOk.Text = "OK";
			this.CmdOk.Click += new EventHandler(this.CmdOk_Click);
			// 
			// Label1
			// 
			this.Label1.Location = new Point(2, 44);
			this.Label1.Name = "Label1";
			this.Label1.Size = new Size(74, 17);
			this.Label1.TabIndex = 8;
			this.Label1.Text = "Kind of event:";
			// 
			// Label4
			// 
			this.Label4.Location = new Point(2, 17);
			this.Label4.Name = "Label4";
			this.Label4.Size = new Size(74, 17);
			this.Label4.TabIndex = 4;
			this.Label4.Text = "Time of event:";
			// 
			// CheckMeta
			// 
			this.CheckMeta.Location = new Point(83, 81);
			this.CheckMeta.Name = "CheckMeta";
			this.CheckMeta.Size = new Size(284, 17);
			this.CheckMeta.TabIndex = 16;
			this.CheckMeta.Text = "Include Meta events (Comments, Copyright, etc.)";
			this.ToolTip1.SetToolTip(this.CheckMeta, "Leave unchecked for the most common events. Includes Comments, Marker, etc.");
			this.CheckMeta.Click += new EventHandler(this.CheckFullList_Click);
			// 
			// FrameSysEx
			// 
			this.FrameSysEx.Controls.Add(this.LabelSysEx);
			this.FrameSysEx.Controls.Add(this.SysExclText);
			this.FrameSysEx.Controls.Add(this.ComboSysexCategory);
			this.FrameSysEx.Controls.Add(this.ComboSysexKind);
			this.FrameSysEx.Controls.Add(this.LabelKind);
			this.FrameSysEx.Location = new Point(6, 102);
			this.FrameSysEx.Name = "FrameSysEx";
			this.FrameSysEx.Size = new Size(351, 137);
			this.FrameSysEx.TabIndex = 14;
			this.FrameSysEx.TabStop = false;
			this.FrameSysEx.Text = "System Exclusive parameters";
			// 
			// LabelSysEx
			// 
			this.LabelSysEx.AutoSize = true;
			this.LabelSysEx.Location = new Point(6, 70);
			this.LabelSysEx.Name = "LabelSysEx";
			this.LabelSysEx.Size = new Size(145, 13);
			this.LabelSysEx.TabIndex = 15;
			this.LabelSysEx.Text = "Parameters, e.g. 7E 7F 09 01";
			// 
			// SysExclText
			// 
			this.SysExclText.Location = new Point(5, 90);
			this.SysExclText.Multiline = true;
			this.SysExclText.Name = "SysExclText";
			this.SysExclText.Size = new Size(329, 43);
			this.SysExclText.TabIndex = 14;
			// 
			// ComboSysexCategory
			// 
			this.ComboSysexCategory.DropDownStyle = ComboBoxStyle.DropDownList;
			this.ComboSysexCategory.Location = new Point(77, 19);
			this.ComboSysexCategory.Name = "ComboSysexCategory";
			this.ComboSysexCategory.Size = new Size(211, 21);
			this.ComboSysexCategory.TabIndex = 9;
			this.ComboSysexCategory.SelectedIndexChanged += new EventHandler(this.ComboSysexCategory_SelectedIndexChanged);
			// 
			// ComboSysexKind
			// 
			this.ComboSysexKind.DropDownStyle = ComboBoxStyle.DropDownList;
			this.ComboSysexKind.Location = new Point(77, 40);
			this.ComboSysexKind.Name = "ComboSysexKind";
			this.ComboSysexKind.Size = new Size(211, 21);
			this.ComboSysexKind.TabIndex = 10;
			this.ComboSysexKind.SelectedIndexChanged += new EventHandler(this.ComboSysexKind_SelectedIndexChanged);
			// 
			// LabelKind
			// 
			this.LabelKind.Location = new Point(6, 25);
			this.LabelKind.Name = "LabelKind";
			this.LabelKind.Size = new Size(74, 17);
			this.LabelKind.TabIndex = 11;
			this.LabelKind.Text = "SysEx kind:";
			// 
			// FrameMisc
			// 
			this.FrameMisc.Controls.Add(this.Parm2Label);
			this.FrameMisc.Controls.Add(this.Parm2);
			this.FrameMisc.Controls.Add(this.LabelChan);
			this.FrameMisc.Controls.Add(this.CheckCurValue);
			this.FrameMisc.Controls.Add(this.ComboChan);
			this.FrameMisc.Location = new Point(6, 224);
			this.FrameMisc.Name = "FrameMisc";
			this.FrameMisc.Size = new Size(351, 75);
			this.FrameMisc.TabIndex = 15;
			this.FrameMisc.TabStop = false;
			// 
			// Parm2Label
			// 
			this.Parm2Label.Location = new Point(6, 42);
			this.Parm2Label.Name = "Parm2Label";
			this.Parm2Label.Size = new Size(51, 21);
			this.Parm2Label.TabIndex = 18;
			this.Parm2Label.Text = "Value:";
			// 
			// Parm2
			// 
			this.Parm2.Location = new Point(78, 39);
			this.Parm2.Name = "Parm2";
			this.Parm2.Size = new Size(66, 20);
			this.Parm2.TabIndex = 17;
			// 
			// LabelChan
			// 
			this.LabelChan.Location = new Point(7, 19);
			this.LabelChan.Name = "LabelChan";
			this.LabelChan.Size = new Size(50, 21);
			this.LabelChan.TabIndex = 16;
			this.LabelChan.Text = "Channel:";
			// 
			// CheckCurValue
			// 
			this.CheckCurValue.Location = new Point(10, 37);
			this.CheckCurValue.Name = "CheckCurValue";
			this.CheckCurValue.Size = new Size(187, 25);
			this.CheckCurValue.TabIndex = 15;
			this.CheckCurValue.Text = "Control is ON if checked";
			// 
			// ComboChan
			// 
			this.ComboChan.DropDownStyle = ComboBoxStyle.DropDownList;
			this.ComboChan.Location = new Point(78, 16);
			this.ComboChan.Name = "ComboChan";
			this.ComboChan.Size = new Size(66, 21);
			this.ComboChan.TabIndex = 13;
			// 
			// Frame1StrArg
			// 
			this.Frame1StrArg.Controls.Add(this.Text1StrArg);
			this.Frame1StrArg.Location = new Point(5, 292);
			this.Frame1StrArg.Name = "Frame1StrArg";
			this.Frame1StrArg.Size = new Size(352, 46);
			this.Frame1StrArg.TabIndex = 17;
			this.Frame1StrArg.TabStop = false;
			// 
			// Text1StrArg
			// 
			this.Text1StrArg.Location = new Point(8, 16);
			this.Text1StrArg.Name = "Text1StrArg";
			this.Text1StrArg.Size = new Size(327, 20);
			this.Text1StrArg.TabIndex = 0;
			// 
			// FrameTempo
			// 
			this.FrameTempo.Controls.Add(this.label6);
			this.FrameTempo.Controls.Add(this.label5);
			this.FrameTempo.Controls.Add(this.labelTempoWarn);
			this.FrameTempo.Controls.Add(this.label3);
			this.FrameTempo.Controls.Add(this.TextBeatsPerMin);
			this.FrameTempo.Location = new Point(5, 344);
			this.FrameTempo.Name = "FrameTempo";
			this.FrameTempo.Size = new Size(351, 92);
			this.FrameTempo.TabIndex = 18;
			this.FrameTempo.TabStop = false;
			// 
			// labelTempoWarn
			// 
			this.labelTempoWarn.AutoSize = true;
			this.labelTempoWarn.Location = new Point(-125, 42);
			this.labelTempoWarn.Name = "labelTempoWarn";
			this.labelTempoWarn.Size = new Size(0, 13);
			this.labelTempoWarn.TabIndex = 21;
			// 
			// label3
			// 
			this.label3.Location = new Point(7, 62);
			this.label3.Name = "label3";
			this.label3.Size = new Size(93, 21);
			this.label3.TabIndex = 20;
			this.label3.Text = "Beats per minute";
			// 
			// TextBeatsPerMin
			// 
			this.TextBeatsPerMin.Location = new Point(106, 62);
			this.TextBeatsPerMin.Name = "TextBeatsPerMin";
			this.TextBeatsPerMin.Size = new Size(66, 20);
			this.TextBeatsPerMin.TabIndex = 19;
			// 
			// FrameProgChange
			// 
			this.FrameProgChange.Controls.Add(this.CmdChange);
			this.FrameProgChange.Controls.Add(this.LabelBankProgCur);
			this.FrameProgChange.Controls.Add(this.LabelBankProgPrompt);
			this.FrameProgChange.Location = new Point(5, 432);
			this.FrameProgChange.Name = "FrameProgChange";
			this.FrameProgChange.Size = new Size(351, 72);
			this.FrameProgChange.TabIndex = 19;
			this.FrameProgChange.TabStop = false;
			// 
			// CmdChange
			// 
			this.CmdChange.Location = new Point(11, 32);
			this.CmdChange.Name = "CmdChange";
			this.CmdChange.Size = new Size(92, 22);
			this.CmdChange.TabIndex = 14;
			this.CmdChange.Text = "Change...";
			this.CmdChange.UseVisualStyleBackColor = true;
			this.CmdChange.Click += new EventHandler(this.CmdChange_Click);
			// 
			// LabelBankProgCur
			// 
			this.LabelBankProgCur.AutoSize = true;
			this.LabelBankProgCur.Location = new Point(106, 16);
			this.LabelBankProgCur.Name = "LabelBankProgCur";
			this.LabelBankProgCur.Size = new Size(13, 13);
			this.LabelBankProgCur.TabIndex = 13;
			this.LabelBankProgCur.Text = "p";
			// 
			// LabelBankProgPrompt
			// 
			this.LabelBankProgPrompt.AutoSize = true;
			this.LabelBankProgPrompt.Location = new Point(8, 16);
			this.LabelBankProgPrompt.Name = "LabelBankProgPrompt";
			this.LabelBankProgPrompt.Size = new Size(92, 13);
			this.LabelBankProgPrompt.TabIndex = 12;
			this.LabelBankProgPrompt.Text = "Program to insert: ";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new Point(5, 32);
			this.label5.Name = "label5";
			this.label5.Size = new Size(276, 13);
			this.label5.TabIndex = 23;
			this.label5.Text = "To see events in that track, set the Track field to <none>";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new Point(5, 16);
			this.label6.Name = "label6";
			this.label6.Size = new Size(253, 13);
			this.label6.TabIndex = 24;
			this.label6.Text = "Tempo events are stored in the \"invisible\" first track.";
			// 
			// DlgEvNew
			// 
			this.AcceptButton = this.CmdOk;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.CmdCancel;
			this.ControlBox = false;
			this.Controls.Add(this.FrameProgChange);
			this.Controls.Add(this.FrameTempo);
			this.Controls.Add(this.Frame1StrArg);
			this.Controls.Add(this.CheckMeta);
			this.Controls.Add(this.FrameMisc);
			this.Controls.Add(this.CheckAllCtrls);
			this.Controls.Add(this.TimeOfEvent);
			this.Controls.Add(this.ComboEvent);
			this.Controls.Add(this.CmdCancel);
			this.Controls.Add(this.CmdOk);
			this.Controls.Add(this.Label1);
			this.Controls.Add(this.Label4);
			this.Controls.Add(this.FrameSysEx);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgEvNew";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "New MIDI Event";
			this.ClientSize = new Size(369, 564);
			this.FrameSysEx.ResumeLayout(false);
			this.FrameSysEx.PerformLayout();
			this.FrameMisc.ResumeLayout(false);
			this.FrameMisc.PerformLayout();
			this.Frame1StrArg.ResumeLayout(false);
			this.Frame1StrArg.PerformLayout();
			this.FrameTempo.ResumeLayout(false);
			this.FrameTempo.PerformLayout();
			this.FrameProgChange.ResumeLayout(false);
			this.FrameProgChange.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Entry point for callers. It stores the track, fills the lists and shows the form
		/// modally, and returns true unless Cancel was clicked.
		/// </summary>
		public bool ShowDlg(ITrack trk, int ticksEvent)
		{
			m_trk = trk;
			m_iTrack = trk.Index;

			m_iBankProg = TrkUtil.TrackBankProg(m_iTrack);

			m_fIgnoreEvents = true;
			TimeOfEvent.Text = SeqMgr.FormatTimeOfTicks(ticksEvent);
			// Registry bit 109 stores the "all controllers" checkbox; FillCtrlList reads the same
			// bit.
			UiCtrl.SetCheckBox(CheckAllCtrls, RegUtilAs.TestRegBit(109));
			UiCtrl.SetCheckBox(CheckMeta, m_fIncludeMetaEvents);

			// The event id saved by the last OK becomes the default selection, with 1 as the
			// fallback.
			int iCtrlDefault = RegUtilAs.GetRegSettingLong(CtrlUtl.SZ_RCD1, 1);
			FillCtrlList(iCtrlDefault);


			UiCtrl.ListClear(ComboSysexCategory);
			UiCtrl.CtrlAddItem(ComboSysexCategory, "General Midi", SysExCat_GenMidi);
			UiCtrl.CtrlAddItem(ComboSysexCategory, "Yamaha", SysExCat_Yamaha);
			UiCtrl.CtrlAddItem(ComboSysexCategory, "Custom", SysExCat_Custom);
			UiCtrl.SetListIndexOfItemData(ComboSysexCategory, m_iSysexCategory);
			int iSys = ComboSysexCategory.Items.Count - 1;
			ComboSysexCategory.SelectedIndex = iSys;

			m_fIgnoreEvents = false;

			ComboChan.Items.Clear();
			for (int i = 1; i <= 16; i++)
			{
				UiCtrl.CtrlAddItem(ComboChan, Convert.ToString(i));
			}

			int iChan = trk.Chan;
			// A negative track channel means none is set, so index 0, shown as "1", is selected.
			if (iChan < 0)
				iChan = 0; // channel not set, default to 0

			UiCtrl.SetCtrlListIndex(ComboChan, iChan);
			MDI.CenterWindowInMDI(this);
			// Cleared before showing, so the prompt can only follow an OK that inserted a pitch
			// bend, tempo or controller event during this call.
			m_fPromptForProMix = false;

			m_fCancel = false;
			ShowDialog();

			// Runs after the modal dialog returns. Once bit 87 is set through "don't show again",
			// the prompt never appears again.
			if (m_fPromptForProMix && !m_fAlreadyPromptedThisSession && !RegUtilAs.TestRegBit(87))
			{
				m_fAlreadyPromptedThisSession = true;
				DlgMsg dlg = new DlgMsg(2);
				string strMsg;

				strMsg = "This can be done more easily and with more precision";
				// The message text depends on whether the add-in handler is loaded.
				if (AddinMgr.g_handlerPmix == null)
					strMsg += "\r\nwith Anvil Studio's\r\noptional Pro-Mix accessory which can be purchased from\r\n" + AsK.G_STR_WWW;
				else
					strMsg += " by:\r\n" +
						" o   selecting the menu View / Track Automation, \r\n" +
						" o   selecting the MIDI control you want to alter, \r\n" +
						" o   drawing with the mouse in the grey window to set the control's value over time.";

				dlg.AddLine(strMsg);

				dlg.ShowFormCentered();

				if (dlg.DontShowAgainPressed())
					RegUtilAs.SetRegBit(87);
			}

			// OK never sets m_fCancel, so closing through OK returns true.
			return !m_fCancel;
		}

		private void AfterConstructed()
		{
			LocalizeGen.LocalizeForm(this);
		}

		int ComboEventCur()
		{
			// Returns the selected item's data (the event id), not its index: a controller number
			// from 0 to 127, or one of the negative ids above.
			return UiCtrl.ItemDataOfSelectedIndex(ComboEvent);
		}

		/// <summary>
		/// All frames are hidden first, then one is chosen, moved to FrameSysEx's position, and the
		/// form is sized to fit it.
		/// </summary>
		private void ComboEvent_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			m_fCheckVisible = false;
			m_fParm2Visible = false;
			m_fPitchBendVisible = false;
			m_pFrameVisible = null;

			Frame1StrArg.Visible = false;
			FrameMisc.Visible = false;
			FrameProgChange.Visible = false;
			FrameSysEx.Visible = false;
			FrameTempo.Visible = false;

			int si = this.ComboEventCur();

			bool fMetaEvent = (si >= EV_META_FIRST && si <= EV_META_LAST); // contiguous IDs

			if (si == EV_SYSTEM_EXCLUSIVE)
			{
				m_pFrameVisible = FrameSysEx;
			}
			else if (fMetaEvent)
			{
				// Meta types 0xFF00, 0xFF20 and 0xFF21 take a number in Parm2; every other meta
				// type takes text.
				switch (META_TYPE_BASE - si)
				{
					case META_SEQUENCE_NUMBER: // number
					case META_MIDI_CH_PREFIX: // number
					case META_MIDI_PORT: // number
						m_pFrameVisible = FrameMisc;
						m_fParm2Visible = true;
						Parm2.Text = "";
						break;
					default:
						m_pFrameVisible = Frame1StrArg;
						break;
				}


			}
			else if (si == EV_TEMPO)
			{
				m_pFrameVisible = FrameTempo;
				TextBeatsPerMin.Text = Convert.ToString(SeqMgr.TempoBPQ());
			}
			else if (si == EV_PROGRAMCHANGE)
			{
				m_pFrameVisible = FrameProgChange;
				UpdateControls();
			}
			else if (si == EV_MIDI_START || si == EV_MIDI_STOP || si == EV_MIDI_CONTINUE)
			{
				// Start, stop and continue need no parameters, so no frame is shown.
				;
			}
			else
			{

				m_pFrameVisible = FrameMisc;
				if (si == EV_PITCHBEND)
				{
					m_fPitchBendVisible = true;
					m_fParm2Visible = true;
					Parm2.Text = Convert.ToString(0);
				}
				else if (si == EV_CHANNEL_KEYPRESSURE)
				{
					m_fParm2Visible = true;
					Parm2.Text = Convert.ToString(127);
				}
				else if (si >= 0 && si < 128)
				{
					// switch controllers are on/off only
					if ((si >= 64 && si <= 69) || si == 122)
					{
						// Defaults to on; CmdOk_Click turns the checkbox into a value of 127 or 0.
						m_fCheckVisible = true;
						UiCtrl.SetCheckBox(CheckCurValue, true);
					}
					else
					{
						// Continuous controllers default to a value of 127.
						m_fParm2Visible = true;
						Parm2.Text = Convert.ToString(127);
					}
				}
			}

			// After setting the right visible frame to be the one for the 
			// new event, visible the parameter fields/labels whose visibility
			// was decided above.
			if (m_pFrameVisible == FrameMisc)
			{
				Parm2Label.Visible = m_fParm2Visible;
				Parm2.Visible = m_fParm2Visible;
				CheckCurValue.Visible = m_fCheckVisible;
				bool fChanVisible = (si != EV_MIDI_START && si != EV_MIDI_STOP && si != EV_MIDI_CONTINUE);
				ComboChan.Visible = fChanVisible;
				LabelChan.Visible = fChanVisible;
			}

			if (m_pFrameVisible == null)
			{
				// With no frame, the buttons sit just below where the frames begin.
				CmdOk.Top = FrameSysEx.Location.Y + 10;
			}
			else
			{
				// For example, FrameTempo (height 92) moved to Y 102 has its bottom at 194, so OK
				// goes to 204 and the client height becomes 204 + 25 + 10 = 239.
				m_pFrameVisible.Location = FrameSysEx.Location;
				CmdOk.Top = m_pFrameVisible.Bottom + 10;
			}
			CmdCancel.Top = CmdOk.Top;

			Size sizeNewClient = new Size(ClientSize.Width, CmdOk.Bottom + 10);
			ClientSize = sizeNewClient;

			// The frame is made visible only after the form has been resized.
			if (m_pFrameVisible != null)
				m_pFrameVisible.Visible = true;
		}

		/// <summary>
		/// Refills the kind combo for General Midi or Yamaha. Custom hides the combo and clears the
		/// text box so the user can type their own bytes.
		/// </summary>
		private void ComboSysexCategory_SelectedIndexChanged(object sender, EventArgs e)
		{
			int iSelectorId = UiCtrl.ItemDataOfSelectedIndex(ComboSysexCategory);

			m_iSysexCategory = iSelectorId; // so we'll remember it at next opening

			if (iSelectorId == SysExCat_GenMidi)
			{
				UiCtrl.ListClear(ComboSysexKind);
				UiCtrl.CtrlAddItem(ComboSysexKind, "GenMidi1 Reset", 1);
				UiCtrl.CtrlAddItem(ComboSysexKind, "GenMidi Off", 2);
				UiCtrl.CtrlAddItem(ComboSysexKind, "GenMidi 2 Reset", 3);
				UiCtrl.SetListIndexOfItemData(ComboSysexKind, 0);
				ComboSysexKind.Visible = true;
			}
			else if (iSelectorId == SysExCat_Yamaha)
			{
				UiCtrl.ListClear(ComboSysexKind);
				UiCtrl.CtrlAddItem(ComboSysexKind, "XG On", SysEx_Yamaha_XgOn);
				UiCtrl.CtrlAddItem(ComboSysexKind, "XG Works On", SysEx_Yamaha_XgWorksOn);
				UiCtrl.CtrlAddItem(ComboSysexKind, "XG Reset", SysEx_Yamaha_XgReset);
				UiCtrl.CtrlAddItem(ComboSysexKind, "Let Computer Set Variations", SysEx_Yamaha_SetVariationSystem);
				UiCtrl.SetListIndexOfItemData(ComboSysexKind, 0);
				ComboSysexKind.Visible = true;
			}
			else // custom
			{
				// it would be nice to just gray ComboSysexKind here, but
				// we need to enable the text field that is below, where the
				// user types his own commands
				ComboSysexKind.Visible = false;
				SysExclText.Text = "";
				SysExclText.Refresh();
			}
		}

		/// <summary>
		/// Writes the fixed byte string for the selected kind into SysExclText, where OK parses it.
		/// Custom writes nothing here.
		/// </summary>
		private void ComboSysexKind_SelectedIndexChanged(object sender, EventArgs e)
		{
			int iSelectorId = UiCtrl.ItemDataOfSelectedIndex(ComboSysexCategory);

			if (iSelectorId == SysExCat_GenMidi)
			{
				int iSel = UiCtrl.ItemDataOfSelectedIndex(ComboSysexKind);
				int n = 0;
				if (iSel == 1)
					n = 1;
				else if (iSel == 2)
					n = 2;
				else if (iSel == 3)
					n = 3;
				SysExclText.Text = "7E 7F 09 0" + StrUtl.Str(n + 48) + " F7";
				SysExclText.Refresh();
			}
			else if (iSelectorId == SysExCat_Yamaha)
			{
				string str = "";
				int iSel = UiCtrl.ItemDataOfSelectedIndex(ComboSysexKind);
				if (iSel == SysEx_Yamaha_XgOn)
					str = "10 4C 00 00 7E 00";
				else if (iSel == SysEx_Yamaha_XgWorksOn)
					str = "76 1A 10 01 01 01 01 01 01 01 01";
				else if (iSel == SysEx_Yamaha_XgReset)
					str = "10 4C 00 00 7F 00 00";
				else if (iSel == SysEx_Yamaha_SetVariationSystem)
					str = "10 4C 02 01 5A 01";

				SysExclText.Text = "F0 43 " + str + " F7";
				SysExclText.Refresh();
			}
		}

		/// <summary>
		/// Shared by both checkboxes. It stores both states, then refills the event list with the
		/// current event id as the default.
		/// </summary>
		private void CheckFullList_Click(object sender, EventArgs e)
		{
			if (!m_fIgnoreEvents)
			{
				RegUtilAs.SetRegBitTo(109, UiCtrl.TestCheckBox(CheckAllCtrls));
				m_fIncludeMetaEvents = UiCtrl.TestCheckBox(CheckMeta);
				FillCtrlList(ComboEventCur());
			}
		}

		/// <summary>
		/// Builds the flag word from 70, or 998 when bit 109 is set, plus 1024 when meta events are
		/// included. It then reselects iCtrlDefault by item data.
		/// </summary>
		private void FillCtrlList(int iCtrlDefault)
		{
			int iFillControllerListFlags = 70;

			if (RegUtilAs.TestRegBit(109))
			{
				iFillControllerListFlags = 998;
			}
			if (m_fIncludeMetaEvents)
			{
				iFillControllerListFlags |= 1024;
			}         // include meta-events

			CtrlUtl.FillMidiCtrlList(ComboEvent, TrkUtil.TrackSynth(m_iTrack), iFillControllerListFlags);

			UiCtrl.SetListIndexOfItemData(ComboEvent, iCtrlDefault);

		}

		/// <summary>
		/// Each failed check focuses the offending field and returns, leaving the dialog open with
		/// nothing inserted.
		/// </summary>
		private void CmdOk_Click(object sender, System.EventArgs e)
		{
			int iParm1 = 0;
			int iParm2 = 127; // data2 max
			string str;
			int ticksEvent, iCombo;

			int iMin = 0;

			iCombo = ComboEventCur();
			int si = iCombo;
			bool fMetaEvent = (si >= EV_META_FIRST && si <= EV_META_LAST); // contiguous IDs

			int type = 0;
			// iParm2 doubles as the upper bound for the entered value: 16383, 15 or 127 for meta,
			// 16383 for pitch bend, 300 for tempo (minimum 4), and 127 otherwise.
			if (fMetaEvent)
			{
				type = META_TYPE_BASE - iCombo;
				iParm2 = 16383;
				if (type == META_MIDI_CH_PREFIX)
					iParm2 = 15;
				else if (type == META_MIDI_PORT)
					iParm2 = 127;
			}
			else if (m_fPitchBendVisible)
			{
				iParm2 = 16383;
				m_fPromptForProMix = true;
			}
			else if (iCombo == EV_TEMPO)
			{
				iMin = 4;
				iParm2 = 300; // BEATS_PER_MIN_MAX
				m_fPromptForProMix = true;
			}
			else if (iCombo >= 0)
			{
				m_fPromptForProMix = true;
			}

			if ((m_pFrameVisible == FrameSysEx))
			{
				if (!Sysex.ParseSysExclusive(SysExclText.Text, ref m_strParmSysExclusive))
				{
					UiCtrl.SetCtrlFocus(SysExclText);
					return;
				}
			}

			// ParseTime reports its own errors; a negative result means the text was rejected.
			if (SeqMgr.ParseTime(TimeOfEvent.Text, 0, fReportErrs: true, fOffset: false) < 0)
			{
				UiCtrl.SetCtrlFocus(TimeOfEvent);
				return;

			}

			ticksEvent = SeqMgr.ParseTime(TimeOfEvent.Text, 0, fReportErrs: true, fOffset: false);

			if (ticksEvent < 0)
				return;
			int iVal = 0;

			if (m_pFrameVisible == FrameTempo)
			{
				str = TextBeatsPerMin.Text;
				if (string.IsNullOrEmpty(str))
					str = "0";
				// A result below iMin is treated as rejected input.
				iVal = (int)UiPrompt.NumberOfString(str, iMin, iParm2);
				if (iVal < iMin)
				{
					UiCtrl.SetCtrlFocus(TextBeatsPerMin);
					return;
				}
			}
			else if (m_fParm2Visible)
			{
				if (string.IsNullOrEmpty(Parm2.Text))
					str = "0";
				else
					str = Parm2.Text;
				iVal = (int)UiPrompt.NumberOfString(str, iMin, iParm2);
				if (iVal < iMin)
				{
					UiCtrl.SetCtrlFocus(Parm2);
					return;

				}
			}

			// save the new prompt for next session
			RegUtilAs.SetRegSettingLong(CtrlUtl.SZ_RCD1, iCombo);

			if (m_pFrameVisible == FrameSysEx)
			{
				// The closing byte is appended after the parsed parameter text.
				TrkUtil.InsertMetaEvent1(m_trk, ticksEvent, STATUS_SYSEX, m_strParmSysExclusive + StrUtl.Str(0xF7));
			}
			else if (m_pFrameVisible == FrameProgChange)
			{
				// Uses m_iBankProg as it may have been changed through CmdChange.
				TrkUtil.SetTrackBankProgAt(m_iTrack, m_iBankProg, ticksEvent);
			}
			else if (m_pFrameVisible == FrameTempo)
			{
				// Beats per minute are converted to microseconds per quarter note before the tempo
				// is stored.
				int iMicroSecPerQuarterNote = SeqMgr.ConvertTempoBpqToUsecPerQNote(iVal);

				SeqMgr.SetTempoAt(ticksEvent, iMicroSecPerQuarterNote);
				Core.UpdateAutom();
			}
			else if (m_pFrameVisible == Frame1StrArg || m_pFrameVisible == FrameMisc)
			{
				iParm1 = iVal;
				if (m_fCheckVisible)
				{
					iParm1 = UiCtrl.TestCheckBox(CheckCurValue) ? 127 : 0;
				}

				// The sequence number is split into two 7-bit parts, so 300 becomes 300 >> 7 = 2
				// and 300 & 127 = 44.
				if (fMetaEvent)
				{
					if (type == META_SEQUENCE_NUMBER) // special case, hi,lo 7-bit parts
						str = StrUtl.Str(iVal >> 7) + StrUtl.Str(iVal & 127);
					else if (type == META_MIDI_CH_PREFIX || type == META_MIDI_PORT)
						str = StrUtl.Str(iVal);
					else
						str = Text1StrArg.Text;
					TrkUtil.InsertMetaEvent1(m_trk, ticksEvent, type, str);
				}
				else
				{
					int iStatus;

					// For channel pressure, the value is passed in both data arguments.
					if (iCombo == EV_CHANNEL_KEYPRESSURE)
					{
						iStatus = STATUS_CHANNEL_PRESSURE;
						iParm2 = iParm1;
					}
					else if (iCombo == EV_PITCHBEND)
					{
						// For example, 8192 gives iParm2 = 0 and iParm1 = 64.
						iParm2 = iVal & 127; // a
						iParm1 = iVal >> 7;  // b
						iStatus = STATUS_PITCH_BEND;
					}
					else
					{
						// For a controller, iParm2 carries the controller number and iParm1 the
						// value.
						iParm2 = si & 127; // controller number
						iStatus = STATUS_CONTROL_CHANGE;
					}

					// Indexes 0 to 15 correspond to the items "1" through "16".
					int iChan = ComboChan.SelectedIndex;

					TrkUtil.InsertMidiEvent1(m_trk, ticksEvent, iStatus, iChan, iParm2, iParm1);
				}
			}
			else
			{
				int iStatus;

				if (iCombo == EV_MIDI_START)
					iStatus = STATUS_START;
				else if (iCombo == EV_MIDI_STOP)
					iStatus = STATUS_STOP;
				else if (iCombo == EV_MIDI_CONTINUE)
					iStatus = STATUS_CONTINUE;
				else
					return;

				// Start, stop and continue carry no channel or data bytes.
				TrkUtil.InsertMidiEvent1(m_trk, ticksEvent, iStatus, 0, 0, 0);
			}

			// Flags the document as changed before the dialog closes.
			g.Core.FileContentChanged();
			this.Close();
		}

		private void CmdCancel_Click(object sender, System.EventArgs e)
		{
			m_fCancel = true;
			this.Close();
		}

		/// <summary>
		/// DlgSelInstr may update m_iBankProg through ref; iSynth is local and is discarded
		/// afterwards. The label is refreshed only when that dialog returns true.
		/// </summary>
		private void CmdChange_Click(object sender, System.EventArgs e)
		{
			int iSynth = TrkUtil.TrackSynth(m_iTrack);

			DlgSelInstr dlg = new DlgSelInstr();

			MDI.CenterWindowInMDI(dlg);
			if (dlg.ShowDlg(ref iSynth, ref m_iBankProg, m_iTrack, 1, "Select bank and program to insert"))
			{
				UpdateControls();
			}
		}

		/// <summary>
		/// Shows the name of m_iBankProg for the track's synth, and leaves the label blank when
		/// either the synth or the bank/program is -1.
		/// </summary>
		void UpdateControls()
		{
			int iSynth;
			int iBankProg;

			iSynth = TrkUtil.TrackSynth(m_iTrack);

			LabelBankProgCur.Text = "";

			if (iSynth != -1)
			{
				iBankProg = m_iBankProg;
				if (iBankProg != -1)
				{
					LabelBankProgCur.Text = SynthMgr.GetBankProgName(iSynth, iBankProg);
				}
			}
		}
		#endregion Methods
	}
}
