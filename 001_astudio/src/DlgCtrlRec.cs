/*
 * A Windows Forms dialog for editing up to ten Ctrl-key recording actions that SkMgr stores, each
 * as one integer flag word plus a name and a key. Choosing a row in ComboActionName unpacks that
 * action's flags into the radio buttons and check boxes. Each later click writes its bit or field
 * straight back through SetActionFlags, so OK only closes the dialog. m_fIgnoreEvents stops these
 * writes while controls are being filled. Callers open the dialog through ShowDlg, which fills
 * both combos and selects the first row before showing it.
 */
namespace astudio {
	using addUtil;
	using AsBase;
	using IAddins;
	using IAddins2;
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	public class DlgCtrlRec : Form {

		//===========================================================================
		//   This window should provide the user a means of programming actions for
		//   context-shortcut keys.
		//===========================================================================

		private UiFrame1 Frame1;
		private UiFrame1 FrameNewTrack2;
		private UiFrame1 FrameNewTrack1;
		private Button CommandDeleteAction;
		private Button CmdCancel;
		private Button CmdOK;
		private CheckBox CheckSaveIfModified;
		private RadioButton OptionFile_New;
		private RadioButton OptionFile_Current;
		private RadioButton OptionTrack_New;
		private RadioButton OptionTrack_Existing;
		private RadioButton OptionTrackKind_MonoAudio;
		private RadioButton OptionTrackKind_StereoAudio;
		private RadioButton OptionTrackKind_Instrument;
		private RadioButton OptionTrackKind_Rhythm;
		private CheckBox CheckMetronome;
		private ComboBox KeyCombo;
		private ComboBox ComboActionName;
		private Label Line2;
		private Label Line1;
		private Label Label3;
		private Label LabelKeyCombo;
		private Label Label2;
		private Label Label1;
		private ToolTip ToolTip1;
		private UiFrame1 FrameRecCurTrack;
		private CheckBox CheckRewind;
		private CheckBox CheckErase;
		private Label LabelActionName;
		private TextBox TextActionName;
		/// <summary>
		/// Ordered to match the Tag values set in AfterConstructed and the indexes returned by
		/// IndexOfTrackKindAction: 0 mono audio, 1 stereo audio, 2 instrument, 3 rhythm.
		/// </summary>
		private RadioButton[] m_rgOptionTrackKind;
		//===========================================================================
		public DlgCtrlRec () {
			this.InitializeComponent();
			AfterConstructed();
		}
		//===========================================================================
		private void DisposeComponents() {
			IContainer container = components;
			if (container != null) {
				container.Dispose();
			}
		}
		//===========================================================================
		private IContainer components;
		//===========================================================================
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.CommandDeleteAction = new System.Windows.Forms.Button();
			this.CmdCancel = new System.Windows.Forms.Button();
			this.CmdOK = new System.Windows.Forms.Button();
			this.FrameNewTrack2 = new astudio.UiFrame1();
			this.OptionTrackKind_MonoAudio = new System.Windows.Forms.RadioButton();
			this.OptionTrackKind_StereoAudio = new System.Windows.Forms.RadioButton();
			this.OptionTrackKind_Instrument = new System.Windows.Forms.RadioButton();
			this.OptionTrackKind_Rhythm = new System.Windows.Forms.RadioButton();
			this.FrameNewTrack1 = new astudio.UiFrame1();
			this.CheckSaveIfModified = new System.Windows.Forms.CheckBox();
			this.OptionFile_New = new System.Windows.Forms.RadioButton();
			this.OptionFile_Current = new System.Windows.Forms.RadioButton();
			this.Frame1 = new astudio.UiFrame1();
			this.OptionTrack_New = new System.Windows.Forms.RadioButton();
			this.OptionTrack_Existing = new System.Windows.Forms.RadioButton();
			this.CheckMetronome = new System.Windows.Forms.CheckBox();
			this.KeyCombo = new System.Windows.Forms.ComboBox();
			this.ComboActionName = new System.Windows.Forms.ComboBox();
			this.Line2 = new System.Windows.Forms.Label();
			this.Line1 = new System.Windows.Forms.Label();
			this.Label3 = new System.Windows.Forms.Label();
			this.LabelKeyCombo = new System.Windows.Forms.Label();
			this.Label2 = new System.Windows.Forms.Label();
			this.Label1 = new System.Windows.Forms.Label();
			this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.FrameRecCurTrack = new astudio.UiFrame1();
			this.CheckRewind = new System.Windows.Forms.CheckBox();
			this.CheckErase = new System.Windows.Forms.CheckBox();
			this.LabelActionName = new System.Windows.Forms.Label();
			this.TextActionName = new System.Windows.Forms.TextBox();
			this.FrameNewTrack2.SuspendLayout();
			this.FrameNewTrack1.SuspendLayout();
			this.Frame1.SuspendLayout();
			this.FrameRecCurTrack.SuspendLayout();
			this.SuspendLayout();
			// CommandDeleteAction
			System.Drawing.Point point1 = new System.Drawing.Point(396, 89);
			this.CommandDeleteAction.Location = point1;
			this.CommandDeleteAction.Name = "CommandDeleteAction";
			System.Drawing.Size size1 = new System.Drawing.Size(122, 21);
			this.CommandDeleteAction.Size = size1;
			this.CommandDeleteAction.TabIndex = 3;
			this.CommandDeleteAction.Text = "Delete this action";
			this.CommandDeleteAction.Click += new System.EventHandler(this.CommandDeleteAction_Click);
			// CmdCancel
			this.CmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			System.Drawing.Point point2 = new System.Drawing.Point(444, 342);
			this.CmdCancel.Location = point2;
			this.CmdCancel.Name = "CmdCancel";
			System.Drawing.Size size2 = new System.Drawing.Size(74, 25);
			this.CmdCancel.Size = size2;
			this.CmdCancel.TabIndex = 12;
			this.CmdCancel.Text = "Cancel";
			this.CmdCancel.Click += new System.EventHandler(this.CmdCancel_Click);
			// CmdOK
			System.Drawing.Point point3 = new System.Drawing.Point(364, 342);
			this.CmdOK.Location = point3;
			this.CmdOK.Name = "CmdOK";
			System.Drawing.Size size3 = new System.Drawing.Size(74, 25);
			this.CmdOK.Size = size3;
			this.CmdOK.TabIndex = 11;
			this.CmdOK.Text = "OK";
			this.CmdOK.Click += new System.EventHandler(this.CmdOK_Click);
			// FrameNewTrack2
			this.FrameNewTrack2.Controls.Add(this.OptionTrackKind_MonoAudio);
			this.FrameNewTrack2.Controls.Add(this.OptionTrackKind_StereoAudio);
			this.FrameNewTrack2.Controls.Add(this.OptionTrackKind_Instrument);
			this.FrameNewTrack2.Controls.Add(this.OptionTrackKind_Rhythm);
			System.Drawing.Point point4 = new System.Drawing.Point(8, 235);
			this.FrameNewTrack2.Location = point4;
			this.FrameNewTrack2.Name = "FrameNewTrack2";
			System.Drawing.Size size4 = new System.Drawing.Size(511, 50);
			this.FrameNewTrack2.Size = size4;
			this.FrameNewTrack2.TabIndex = 6;
			this.FrameNewTrack2.TabStop = false;
			this.FrameNewTrack2.Text = "The new track should be:";
			this.FrameNewTrack2.Visible = false;
			// OptionTrackKind_MonoAudio
			System.Drawing.Point point5 = new System.Drawing.Point(16, 16);
			this.OptionTrackKind_MonoAudio.Location = point5;
			this.OptionTrackKind_MonoAudio.Name = "OptionTrackKind_MonoAudio";
			System.Drawing.Size size5 = new System.Drawing.Size(122, 25);
			this.OptionTrackKind_MonoAudio.Size = size5;
			this.OptionTrackKind_MonoAudio.TabIndex = 0;
			this.OptionTrackKind_MonoAudio.Text = "a mono audio track";
			// OptionTrackKind_StereoAudio
			System.Drawing.Point point6 = new System.Drawing.Point(146, 16);
			this.OptionTrackKind_StereoAudio.Location = point6;
			this.OptionTrackKind_StereoAudio.Name = "OptionTrackKind_StereoAudio";
			System.Drawing.Size size6 = new System.Drawing.Size(122, 25);
			this.OptionTrackKind_StereoAudio.Size = size6;
			this.OptionTrackKind_StereoAudio.TabIndex = 1;
			this.OptionTrackKind_StereoAudio.Text = "a stereo audio track";
			// OptionTrackKind_Instrument
			System.Drawing.Point point7 = new System.Drawing.Point(275, 16);
			this.OptionTrackKind_Instrument.Location = point7;
			this.OptionTrackKind_Instrument.Name = "OptionTrackKind_Instrument";
			System.Drawing.Size size7 = new System.Drawing.Size(126, 25);
			this.OptionTrackKind_Instrument.Size = size7;
			this.OptionTrackKind_Instrument.TabIndex = 2;
			this.OptionTrackKind_Instrument.Text = "an instrument track";
			// OptionTrackKind_Rhythm
			System.Drawing.Point point8 = new System.Drawing.Point(404, 16);
			this.OptionTrackKind_Rhythm.Location = point8;
			this.OptionTrackKind_Rhythm.Name = "OptionTrackKind_Rhythm";
			System.Drawing.Size size8 = new System.Drawing.Size(94, 25);
			this.OptionTrackKind_Rhythm.Size = size8;
			this.OptionTrackKind_Rhythm.TabIndex = 3;
			this.OptionTrackKind_Rhythm.Text = "a rhythm track";
			// FrameNewTrack1
			this.FrameNewTrack1.Controls.Add(this.CheckSaveIfModified);
			this.FrameNewTrack1.Controls.Add(this.OptionFile_New);
			this.FrameNewTrack1.Controls.Add(this.OptionFile_Current);
			System.Drawing.Point point9 = new System.Drawing.Point(8, 178);
			this.FrameNewTrack1.Location = point9;
			this.FrameNewTrack1.Name = "FrameNewTrack1";
			System.Drawing.Size size9 = new System.Drawing.Size(511, 50);
			this.FrameNewTrack1.Size = size9;
			this.FrameNewTrack1.TabIndex = 5;
			this.FrameNewTrack1.TabStop = false;
			this.FrameNewTrack1.Text = "The new track should be:";
			this.FrameNewTrack1.Visible = false;
			// CheckSaveIfModified
			System.Drawing.Point point10 = new System.Drawing.Point(316, 20);
			this.CheckSaveIfModified.Location = point10;
			this.CheckSaveIfModified.Name = "CheckSaveIfModified";
			System.Drawing.Size size10 = new System.Drawing.Size(179, 17);
			this.CheckSaveIfModified.Size = size10;
			this.CheckSaveIfModified.TabIndex = 2;
			this.CheckSaveIfModified.Text = "Save existing file if modified";
			this.ToolTip1.SetToolTip(this.CheckSaveIfModified, "Before creating a new song file, the current file will be saved without prompting" +
                            ".");
			this.CheckSaveIfModified.Click += new System.EventHandler(this.CheckSaveIfModified_Click);
			// OptionFile_New
			System.Drawing.Point point11 = new System.Drawing.Point(16, 16);
			this.OptionFile_New.Location = point11;
			this.OptionFile_New.Name = "OptionFile_New";
			System.Drawing.Size size11 = new System.Drawing.Size(126, 25);
			this.OptionFile_New.Size = size11;
			this.OptionFile_New.TabIndex = 0;
			this.OptionFile_New.Text = "put in a new song file";
			this.OptionFile_New.Click += new System.EventHandler(this.OptionFile_Click);
			// OptionFile_Current
			System.Drawing.Point point12 = new System.Drawing.Point(146, 16);
			this.OptionFile_Current.Location = point12;
			this.OptionFile_Current.Name = "OptionFile_Current";
			System.Drawing.Size size12 = new System.Drawing.Size(211, 25);
			this.OptionFile_Current.Size = size12;
			this.OptionFile_Current.TabIndex = 1;
			this.OptionFile_Current.Text = "added to the current song file";
			this.OptionFile_Current.Click += new System.EventHandler(this.OptionFile_Click);
			// Frame1
			this.Frame1.Controls.Add(this.OptionTrack_New);
			this.Frame1.Controls.Add(this.OptionTrack_Existing);
			System.Drawing.Point point13 = new System.Drawing.Point(8, 121);
			this.Frame1.Location = point13;
			this.Frame1.Name = "Frame1";
			System.Drawing.Size size13 = new System.Drawing.Size(511, 50);
			this.Frame1.Size = size13;
			this.Frame1.TabIndex = 4;
			this.Frame1.TabStop = false;
			this.Frame1.Text = "When this Ctrl key is pressed, Anvil Studio should:";
			// OptionTrack_New
			System.Drawing.Point point14 = new System.Drawing.Point(16, 16);
			this.OptionTrack_New.Location = point14;
			this.OptionTrack_New.Name = "OptionTrack_New";
			System.Drawing.Size size14 = new System.Drawing.Size(114, 25);
			this.OptionTrack_New.Size = size14;
			this.OptionTrack_New.TabIndex = 0;
			this.OptionTrack_New.Text = "create a new track";
			this.OptionTrack_New.Click += new System.EventHandler(this.OptionTrack_Click);
			// OptionTrack_Existing
			System.Drawing.Point point15 = new System.Drawing.Point(146, 16);
			this.OptionTrack_Existing.Location = point15;
			this.OptionTrack_Existing.Name = "OptionTrack_Existing";
			System.Drawing.Size size15 = new System.Drawing.Size(195, 25);
			this.OptionTrack_Existing.Size = size15;
			this.OptionTrack_Existing.TabIndex = 1;
			this.OptionTrack_Existing.Text = "record on the current track";
			this.OptionTrack_Existing.Click += new System.EventHandler(this.OptionTrack_Click);
			// CheckMetronome
			System.Drawing.Point point16 = new System.Drawing.Point(13, 299);
			this.CheckMetronome.Location = point16;
			this.CheckMetronome.Name = "CheckMetronome";
			System.Drawing.Size size16 = new System.Drawing.Size(357, 17);
			this.CheckMetronome.Size = size16;
			this.CheckMetronome.TabIndex = 10;
			this.CheckMetronome.Text = "Turn on Anvil Studio\'s Metronome before recording";
			this.CheckMetronome.Click += new System.EventHandler(this.CheckMetronome_Click);
			// KeyCombo
			this.KeyCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			System.Drawing.Point point17 = new System.Drawing.Point(291, 89);
			this.KeyCombo.Location = point17;
			this.KeyCombo.Name = "KeyCombo";
			System.Drawing.Size size17 = new System.Drawing.Size(90, 21);
			this.KeyCombo.Size = size17;
			this.KeyCombo.TabIndex = 2;
			this.KeyCombo.SelectedIndexChanged += new System.EventHandler(this.KeyCombo_SelectedIndexChanged);
			// ComboActionName
			this.ComboActionName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			System.Drawing.Point point18 = new System.Drawing.Point(291, 65);
			this.ComboActionName.Location = point18;
			this.ComboActionName.Name = "ComboActionName";
			System.Drawing.Size size18 = new System.Drawing.Size(228, 21);
			this.ComboActionName.Size = size18;
			this.ComboActionName.TabIndex = 1;
			this.ComboActionName.SelectedIndexChanged += new System.EventHandler(this.ComboActionName_SelectedIndexChanged);
			// Line2
			System.Drawing.Color color1 = SystemColors.HighlightText;
			this.Line2.BackColor = color1;
			System.Drawing.Point point19 = new System.Drawing.Point(0, 57);
			this.Line2.Location = point19;
			this.Line2.Name = "Line2";
			System.Drawing.Size size19 = new System.Drawing.Size(526, 1);
			this.Line2.Size = size19;
			this.Line2.TabIndex = 0;
			// Line1
			System.Drawing.Point point20 = new System.Drawing.Point(0, 57);
			this.Line1.Location = point20;
			this.Line1.Name = "Line1";
			System.Drawing.Size size20 = new System.Drawing.Size(526, 1);
			this.Line1.Size = size20;
			this.Line1.TabIndex = 23;
			// Label3
			this.Label3.AutoSize = true;
			System.Drawing.Point point21 = new System.Drawing.Point(8, 154);
			this.Label3.Location = point21;
			this.Label3.Name = "Label3";
			System.Drawing.Size size21 = new System.Drawing.Size(0, 13);
			this.Label3.Size = size21;
			this.Label3.TabIndex = 25;
			// LabelKeyCombo
			System.Drawing.Point point22 = new System.Drawing.Point(8, 89);
			this.LabelKeyCombo.Location = point22;
			this.LabelKeyCombo.Name = "LabelKeyCombo";
			System.Drawing.Size size22 = new System.Drawing.Size(276, 17);
			this.LabelKeyCombo.Size = size22;
			this.LabelKeyCombo.TabIndex = 26;
			this.LabelKeyCombo.Text = "Select the Ctrl Key that should trigger the action";
			// Label2
			this.Label2.AutoSize = true;
			System.Drawing.Point point23 = new System.Drawing.Point(8, 65);
			this.Label2.Location = point23;
			this.Label2.Name = "Label2";
			System.Drawing.Size size23 = new System.Drawing.Size(193, 13);
			this.Label2.Size = size23;
			this.Label2.TabIndex = 27;
			this.Label2.Text = "Select the name of the recording action";
			// Label1
			System.Drawing.Point point24 = new System.Drawing.Point(8, 8);
			this.Label1.Location = point24;
			this.Label1.Name = "Label1";
			System.Drawing.Size size24 = new System.Drawing.Size(506, 46);
			this.Label1.Size = size24;
			this.Label1.TabIndex = 28;
			this.Label1.Text = "This window allows you to cause various recording actions to occur when different" +
                            " Ctrl-keys are pressed.";
			// FrameRecCurTrack
			this.FrameRecCurTrack.Controls.Add(this.CheckRewind);
			this.FrameRecCurTrack.Controls.Add(this.CheckErase);
			System.Drawing.Point point25 = new System.Drawing.Point(8, 378);
			this.FrameRecCurTrack.Location = point25;
			this.FrameRecCurTrack.Name = "FrameRecCurTrack";
			System.Drawing.Size size25 = new System.Drawing.Size(510, 71);
			this.FrameRecCurTrack.Size = size25;
			this.FrameRecCurTrack.TabIndex = 9;
			this.FrameRecCurTrack.TabStop = false;
			this.FrameRecCurTrack.Visible = false;
			// CheckRewind
			System.Drawing.Point point26 = new System.Drawing.Point(6, 42);
			this.CheckRewind.Location = point26;
			this.CheckRewind.Name = "CheckRewind";
			System.Drawing.Size size26 = new System.Drawing.Size(350, 17);
			this.CheckRewind.Size = size26;
			this.CheckRewind.TabIndex = 1;
			this.CheckRewind.Text = "Rewind the song to the beginning before recording";
			this.CheckRewind.Click += new System.EventHandler(this.CheckRewind_Click);
			// CheckErase
			System.Drawing.Point point27 = new System.Drawing.Point(6, 19);
			this.CheckErase.Location = point27;
			this.CheckErase.Name = "CheckErase";
			System.Drawing.Size size27 = new System.Drawing.Size(235, 17);
			this.CheckErase.Size = size27;
			this.CheckErase.TabIndex = 0;
			this.CheckErase.Text = "Erase the track before recording";
			this.CheckErase.Click += new System.EventHandler(this.CheckErase_Click);
			// LabelActionName
			System.Drawing.Point point28 = new System.Drawing.Point(8, 316);
			this.LabelActionName.Location = point28;
			this.LabelActionName.Name = "LabelActionName";
			System.Drawing.Size size28 = new System.Drawing.Size(276, 17);
			this.LabelActionName.Size = size28;
			this.LabelActionName.TabIndex = 7;
			this.LabelActionName.Text = "Describe the recording action to be defined:";
			this.LabelActionName.Visible = false;
			// TextActionName
			System.Drawing.Point point29 = new System.Drawing.Point(291, 316);
			this.TextActionName.Location = point29;
			this.TextActionName.Name = "TextActionName";
			System.Drawing.Size size29 = new System.Drawing.Size(228, 20);
			this.TextActionName.Size = size29;
			this.TextActionName.TabIndex = 8;
			this.TextActionName.Visible = false;
			this.TextActionName.Leave += new System.EventHandler(this.TextActionName_LostFocus);
			// DlgCtrlRec
			System.Drawing.SizeF sizef2 = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleDimensions = sizef2;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AcceptButton = this.CmdOK;
			this.CancelButton = this.CmdCancel;
			this.ControlBox = false;
			this.Controls.Add(this.FrameRecCurTrack);
			this.Controls.Add(this.CommandDeleteAction);
			this.Controls.Add(this.CmdCancel);
			this.Controls.Add(this.CmdOK);
			this.Controls.Add(this.TextActionName);
			this.Controls.Add(this.FrameNewTrack2);
			this.Controls.Add(this.FrameNewTrack1);
			this.Controls.Add(this.Frame1);
			this.Controls.Add(this.CheckMetronome);
			this.Controls.Add(this.KeyCombo);
			this.Controls.Add(this.ComboActionName);
			this.Controls.Add(this.Line2);
			this.Controls.Add(this.Line1);
			this.Controls.Add(this.LabelActionName);
			this.Controls.Add(this.Label3);
			this.Controls.Add(this.LabelKeyCombo);
			this.Controls.Add(this.Label2);
			this.Controls.Add(this.Label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgCtrlRec";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Record Shortcut Options";
			System.Drawing.Size size30 = new System.Drawing.Size(528, 456);
			this.ClientSize = size30;
			this.FrameNewTrack2.ResumeLayout(false);
			this.FrameNewTrack1.ResumeLayout(false);
			this.Frame1.ResumeLayout(false);
			this.FrameRecCurTrack.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		//===========================================================================
		private bool m_fCancel;
		/// <summary>
		/// While true, SetActionFlags and KeyCombo_SelectedIndexChanged write nothing to SkMgr, so
		/// controls can be set from code without changing the stored action.
		/// </summary>
		private bool m_fIgnoreEvents;
		//===========================================================================
		private const int kfTrackKindMask = 7;
		/// <summary>
		/// The low three bits (mask 7) hold a kTrackKind value; each kf constant is one bit whose
		/// shift count is the matching kbr constant (32 = 1&lt;&lt;5, 64 = 1&lt;&lt;6, 128 =
		/// 1&lt;&lt;7, 256 = 1&lt;&lt;8, 512 = 1&lt;&lt;9), so the two sets must be changed
		/// together. Example: 2|8|16|512 = 538 means an audio track, a new track, a new file, and
		/// saving without a prompt.
		/// </summary>
		private const int kfNewTrack = 8;
		private const int kfNewAudioFile = 16;
		private const int kfMetronome = 32;
		private const int kfRewind = 64;
		private const int kfErase = 128;
		private const int kfStereoAudio = 256;
		private const int kfSaveWithoutPromptingFirst = 512;
		private const int kbrMetronome = 5;
		private const int kbrRewind = 6;
		private const int kbrErase = 7;
		private const int kbrStereoAudio = 8;
		private const int kbrSaveWithoutPromptingFirst = 9;
		private const int kTrackKindInstrument = 0;
		private const int kTrackKindRhythm = 1;
		private const int kTrackKindAudio = 2;
		/// <summary>
		/// Action codes 25 through 34 give ten slots; the code adds kraAction1 to a combo position
		/// to get a code.
		/// </summary>
		private const int kraAction1 = 25;
		private const int kraAction10 = 34;
		//===========================================================================
		private void AfterConstructed() {
            LocalizeGen.LocalizeForm(this);
			int Index;
			m_rgOptionTrackKind = new System.Windows.Forms.RadioButton[4] {
				OptionTrackKind_MonoAudio,
				OptionTrackKind_StereoAudio,
				OptionTrackKind_Instrument,
				OptionTrackKind_Rhythm
			};
			// The Tag holds the button's array index so one shared handler, OptionTrackKind_Click,
			// can tell which kind was chosen.
			Index = 0;
			do {
				m_rgOptionTrackKind[Index].Tag = Index;
				m_rgOptionTrackKind[Index].Click += new EventHandler(OptionTrackKind_Click);
				Index = Index + 1;
			} while (Index < 4);
		}
		//===========================================================================
		public void ShowDlg() {
			m_fCancel = false;
			// Setting SelectedIndex below runs ComboActionName_SelectedIndexChanged to load the
			// first action while writes are suppressed. The combo always has at least one row,
			// because FillActionNameCombo adds the define entry whenever fewer than ten names
			// exist.
			m_fIgnoreEvents = true;
			FillActionNameCombo();
			SkMgr.FillKeyCombo(KeyCombo);
			this.ComboActionName.SelectedIndex = 0;
			m_fIgnoreEvents = false;
			ShowDialog();
		}
		//===========================================================================
		private void ComboActionName_SelectedIndexChanged(object sender, EventArgs e) {
			int Index;
			int KeyInd;
			int Flags;
			byte bOptionSaveIfModified;
			byte bOptionErase;
			byte bOptionRewind;
			byte bOptionMetronome;
			int lKeyCode;
			// The previous value is restored at the end, so a caller that had already suppressed
			// writes keeps that setting.
			bool fOldIgnoreEvents = m_fIgnoreEvents;
			m_fIgnoreEvents = true;
			Index = this.ComboActionName.SelectedIndex;
			KeyInd = UiCtrl.ItemDataOfIndex(ComboActionName, Index);
			// Item data -1 marks the define-new entry. Its label and text box move up to the
			// combo's row, the key resets to index 0, and the typed name is committed later by
			// TextActionName_LostFocus.
			if (KeyInd == -1) {
                ComboActionName.Visible = false;
                CommandDeleteAction.Visible = false;
                LabelActionName.Visible = false;
                LabelActionName.Top = ComboActionName.Top;
                TextActionName.Top = ComboActionName.Top;
                KeyCombo.SelectedIndex = 0;
                LabelActionName.Visible = true;
                TextActionName.Visible = true;
                UiCtrl.SetCtrlFocus(TextActionName);
                TextActionName.Text = "";
			} else {
				// The key is looked up by the row's item data, but the flags are read by combo
				// position. KeyCombo index 0 stands for key code -1, so key code k is shown at
				// index k + 1.
				lKeyCode = SkMgr.Get(KeyInd);
				Flags = SkMgr.GetCtrlRecAction(Index);
				UiCtrl.SetCtrlListIndex(KeyCombo, lKeyCode + 1);
				// Example: flags 258 have track kind 2 (audio) and bit 8 set, which gives index 1,
				// the stereo button.
				m_rgOptionTrackKind[IndexOfTrackKindAction(Flags)].Checked = true;
				if ((Flags & kfNewTrack) != 0) {
					OptionTrack_New.Checked = true;
					if ((Flags & kfNewAudioFile) != 0) {
						OptionFile_New.Checked = true;
						// The save option is read only for a new file, and erase and rewind only
						// for an existing track; controls that are not loaded keep their previous
						// state.
						bOptionSaveIfModified = (byte)((Flags >> kbrSaveWithoutPromptingFirst) & 1);
						UiCtrl.SetCheckBox(CheckSaveIfModified, bOptionSaveIfModified != 0);
					} else {
						OptionFile_Current.Checked = true;
					}
				} else {
					OptionTrack_Existing.Checked = true;
					bOptionErase = (byte)((Flags >> kbrErase) & 1);
					UiCtrl.SetCheckBox(this.CheckErase, bOptionErase != 0);
					bOptionRewind = (byte)((Flags >> kbrRewind) & 1);
					UiCtrl.SetCheckBox(this.CheckRewind, bOptionRewind != 0);
				}
				bOptionMetronome = (byte)((Flags >> kbrMetronome) & 1);
				UiCtrl.SetCheckBox(this.CheckMetronome, bOptionMetronome != 0);
			}
			UpdateCtrls();
			m_fIgnoreEvents = fOldIgnoreEvents;
		}
		//===========================================================================
		private void FillActionNameCombo() {
			int ActionCode;
			string cbItem;
			ComboActionName.Items.Clear();
			// A row is added only for a code that has a non-empty name, and the code is stored as
			// the row's item data.
			for (ActionCode = kraAction1; ActionCode <= kraAction10; ActionCode = ActionCode + 1) {
				cbItem = SkMgr.GetActionName(ActionCode);
				if (!string.IsNullOrEmpty(cbItem)) {
                    UiCtrl.CtrlAddItem(ComboActionName, cbItem, ActionCode);
				}
			}
			// Because it is added last, the define entry sits at position Items.Count - 1 and is
			// left out once all ten slots have names.
			if (ComboActionName.Items.Count < 10) {
				UiCtrl.CtrlAddItem(ComboActionName, "<define a new recording action>", -1);
			}
		}
		//===========================================================================
		private void CommandDeleteAction_Click(object sender, EventArgs e) {
			int ind;
			ind = this.ComboActionName.SelectedIndex;
			// Deletes by combo position, then rebuilds the list; selecting row 0 reloads the
			// controls through the selection handler.
			SkMgr.DeleteCtrlRecAction(ind);
			FillActionNameCombo();
            ComboActionName.SelectedIndex = 0;
		}
		//===========================================================================
		private void OptionTrackKind_Click(object sender, EventArgs e) {
			int Index;
			int Value;
			Index = (int)((RadioButton)sender).Tag;
			// Example: the stereo button (Tag 1) maps to kind 2, so the low bits become 2 and
			// kfStereoAudio is set; the instrument button (Tag 2) maps to kind 0 and clears
			// kfStereoAudio.
			Value = TrackKindOfOption(Index);
			SetActionFlags(kfTrackKindMask, Value);
			if (Value == kTrackKindAudio) {
				SetActionBoolFlag(kfStereoAudio, (byte)((Index == 1)? 1: 0) != 0);
			} else {
				SetActionBoolFlag(kfStereoAudio, false);
			}
		}
		//===========================================================================
		private int TrackKindOfOption(int Index) {
			int rTrackKindOfOption;
			if (Index < 2) {
				rTrackKindOfOption = kTrackKindAudio;
			} else {
				switch (Index) {
				case 2:
					rTrackKindOfOption = kTrackKindInstrument;
					break;
				default:
					rTrackKindOfOption = kTrackKindRhythm;
					break;
				}
			}
			return rTrackKindOfOption;
		}
		//===========================================================================
		private int IndexOfTrackKindAction(int lAction) {
			int rIndexOfTrackKindAction;
			switch (lAction & kfTrackKindMask) {
			case kTrackKindRhythm:
				rIndexOfTrackKindAction = 3;
				break;
			case kTrackKindInstrument:
				rIndexOfTrackKindAction = 2;
				break;
			default:
				rIndexOfTrackKindAction = ((lAction >> kbrStereoAudio) & 1);
				break;
			}
			return rIndexOfTrackKindAction;
		}
		//===========================================================================
		private void OptionFile_Click(object sender, EventArgs e) {
			SetActionBoolFlag(kfNewAudioFile, (byte)((sender == this.OptionFile_New)? 1: 0) != 0);
			UpdateCtrls();
		}
		//===========================================================================
		private void OptionTrack_Click(object sender, EventArgs e) {
			SetActionBoolFlag(kfNewTrack, (byte)((sender == this.OptionTrack_New) ? 1: 0) != 0);
			UpdateCtrls();
		}
		//===========================================================================
		private void SetActionBoolFlag(int lMask, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bValue) {
			int lValue;
			if (!bValue) {
				lValue = 0;
			} else {
				lValue = lMask;
			}
			SetActionFlags(lMask, lValue);
		}
		//===========================================================================
		private void SetActionFlags(int lMask, int lValue) {
			int Action;
			int Flags;
			if (!m_fIgnoreEvents) {
				Action = ComboActionName.SelectedIndex;
				if (Action >= 0) {
					Flags = (SkMgr.GetCtrlRecAction(Action) & ~lMask) | (lValue & lMask);
					SkMgr.SetCtrlRecAction(Action, Flags);
				}
			}
		}
		//===========================================================================
		private void UpdateCtrls() {
			bool bTrackNew;
			bool bFileNew;
			Size sz;
			Point pt;
			bTrackNew = (OptionTrack_New.Checked == true) ? true : false;
			bFileNew = (OptionFile_New.Checked == true) ? true : false;
			this.CheckSaveIfModified.Visible = bFileNew ? true : false;
			this.FrameNewTrack1.Visible = bTrackNew ? true : false;
			this.FrameNewTrack2.Visible = bTrackNew ? true : false;
			this.FrameRecCurTrack.Visible = bTrackNew ? false: true;
			pt = FrameNewTrack1.Location;
			FrameRecCurTrack.Location = pt;
			if (bTrackNew) {
				CheckMetronome.Top = this.FrameNewTrack2.Bottom + 10;
			} else {
				CheckMetronome.Top = this.FrameRecCurTrack.Bottom + 10;
			}
			this.CmdOK.Top = this.CheckMetronome.Bottom + 10;
			this.CmdCancel.Top = this.CmdOK.Top;
			sz = new Size(this.CmdCancel.Right + 10, this.CmdOK.Bottom + 10);
			this.ClientSize = sz;
		}
		//===========================================================================
		private void KeyCombo_SelectedIndexChanged(object sender, EventArgs e) {
			// Skipped while a new name is being typed. The key code passed to SkMgr is the combo
			// index minus 1. If SkMgr.Set returns false, the key resets to index 0, which runs
			// this handler again with index 0.
			if (!m_fIgnoreEvents) {
                LogUtil1.LogControlClick(KeyCombo);
                if (!TextActionName.Visible) {
                    if (!SkMgr.Set(ComboActionName.SelectedIndex + kraAction1, this.KeyCombo.SelectedIndex - 1)) {
                        KeyCombo.SelectedIndex = 0;
                    }
                }
			}
		}
		//===========================================================================
		private void TextActionName_LostFocus(object sender, EventArgs e) {
			// Leaving the box for Cancel keeps the text box showing. Otherwise the combo view
			// returns, and a non-empty name goes to the slot at the define entry's position.
			int NewActionIndex = 0;
			if (ActiveControl != CmdCancel) {
				LabelActionName.Visible = false;
				TextActionName.Visible = false;
				ComboActionName.Visible = true;
				LabelActionName.Visible = true;
				CommandDeleteAction.Visible = true;
				if (!string.IsNullOrEmpty(TextActionName.Text)) {
					NewActionIndex = ComboActionName.Items.Count - 1;
					SkMgr.SetActionName(NewActionIndex + kraAction1, TextActionName.Text);
					// These flag writes run before FillActionNameCombo, while SelectedIndex still
					// equals NewActionIndex, so they reach the new slot. The audio kind is set
					// only when AddinMgr.g_handlerMAudio1 is not null; erase and save without
					// prompting are always turned on.
					if (AddinMgr.g_handlerMAudio1 != null) {
						SetActionFlags(kfTrackKindMask, kTrackKindAudio);
					}
					SetActionBoolFlag(kfErase, true);
					SetActionBoolFlag(kfSaveWithoutPromptingFirst, true);
				}
				FillActionNameCombo();
				ComboActionName.SelectedIndex = NewActionIndex;
			}
		}
		//===========================================================================
		private void CmdCancel_Click(object sender, EventArgs e) {
			m_fCancel = true;
			Close();
		}
		//===========================================================================
		private void CheckSaveIfModified_Click(object sender, EventArgs e) {
			SetActionBoolFlag(kfSaveWithoutPromptingFirst, UiCtrl.TestCheckBox(CheckSaveIfModified));
		}
		//===========================================================================
		private void CmdOK_Click(object sender, EventArgs e) {
			Close();
		}
		//===========================================================================
		private void CheckErase_Click(object sender, EventArgs e) {
			byte bEnableRewind;
			// Rewind is disabled while Erase is checked.
			bEnableRewind = (byte)((!UiCtrl.TestCheckBox(CheckErase)) ? 1: 0);
			this.CheckRewind.Enabled = bEnableRewind != 0;
			SetActionBoolFlag(kfErase, UiCtrl.TestCheckBox(CheckErase));
		}
		//===========================================================================
		private void CheckMetronome_Click(object sender, EventArgs e) {
			SetActionBoolFlag(kfMetronome, UiCtrl.TestCheckBox(CheckMetronome));
		}
		//===========================================================================
		private void CheckRewind_Click(object sender, EventArgs e) {
			SetActionBoolFlag(kfRewind, UiCtrl.TestCheckBox(CheckRewind));
		}
		//===========================================================================
		protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool b) {
			if (b) {
                try {
                    DisposeComponents();
                }
                finally {
                    base.Dispose(true);
                }
			} else {
				base.Dispose(false);
			}
		}
	}
}
