namespace astudio {
	public partial class Options {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip ToolTip1;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			
			this.ToolTip1 = new System.Windows.Forms.ToolTip(components);
			this.ts = new System.Windows.Forms.TabControl();
			this.tsGeneral = new System.Windows.Forms.TabPage();
			this.tsAudio = new System.Windows.Forms.TabPage();
			this.tsMidi = new System.Windows.Forms.TabPage();
			this.tsStaff = new System.Windows.Forms.TabPage();
			this.CheckForNewVersionAtStartup = new System.Windows.Forms.CheckBox();
			this.ClrLblAsBg = new System.Windows.Forms.Label();
			this.ClrPictAsBg = new System.Windows.Forms.PictureBox();
			this.FrameShortcutKeys = new UiFrame1();
			this.ComboKey = new System.Windows.Forms.ComboBox();
			this.CmdMoreShortcuts = new System.Windows.Forms.Button();
			this.ComboActionKybd = new System.Windows.Forms.ComboBox();
			this.FrameTemplate = new UiFrame1();
			this.CheckNoTemplate = new System.Windows.Forms.CheckBox();
			this.TextPathTemplate = new System.Windows.Forms.TextBox();
			this.CmdBrowseTemplate = new System.Windows.Forms.Button();
			this.ClrLblBgInactiveTrk = new System.Windows.Forms.Label();
			this.ClrLblBgActiveTrk = new System.Windows.Forms.Label();
			this.ClrLblAutoBg = new System.Windows.Forms.Label();
			this.CheckEnableRewire = new System.Windows.Forms.CheckBox();
			this.CmdFont = new System.Windows.Forms.Button();
			this.CheckReloadSongOnStartup = new System.Windows.Forms.CheckBox();
			this.CheckHelp = new System.Windows.Forms.CheckBox();
			this.CheckCreateLogFile = new System.Windows.Forms.CheckBox();
			this.CheckEnableBeeps = new System.Windows.Forms.CheckBox();
			this.CheckVol127 = new System.Windows.Forms.CheckBox();
			this.CheckEnableDuplex = new System.Windows.Forms.CheckBox();
			this.CheckTrkNotes = new System.Windows.Forms.CheckBox();
			this.ClrLblPianoRoll = new System.Windows.Forms.Label();
			this.ClrPictPianoRoll = new System.Windows.Forms.PictureBox();
			this.ClrLblAutoFg = new System.Windows.Forms.Label();
			this.ClrPictAutoFg = new System.Windows.Forms.PictureBox();
			this.ClrPictAutoBg = new System.Windows.Forms.PictureBox();
			this.ClrPictActiveTrkBg = new System.Windows.Forms.PictureBox();
			this.ClrPictInactiveTrkBg = new System.Windows.Forms.PictureBox();
			this.CheckDelayRecording = new System.Windows.Forms.CheckBox();
			this.CmdUninstallAcc = new System.Windows.Forms.Button();
			this.CmdResetSettings = new System.Windows.Forms.Button();
			this.CmdMidFilePlayer = new System.Windows.Forms.Button();
			this.LabelUndoLevels = new System.Windows.Forms.Label();
			this.TextUndoCount = new System.Windows.Forms.TextBox();
			this.FrameSaveFolder = new UiFrame1();
			this.TextDefaultFolder = new System.Windows.Forms.TextBox();
			this.CmdBrowseSaveFolder = new System.Windows.Forms.Button();
			this.CheckSaveWhereLastLoadedSaved = new System.Windows.Forms.CheckBox();
			this.ComboDefaultAudio = new System.Windows.Forms.ComboBox();
			this.CmdAudioSubsystem = new System.Windows.Forms.Button();
			this.LabelMlMixer = new System.Windows.Forms.Label();
			this.ComboMlMixer = new System.Windows.Forms.ComboBox();
			this.FrameAudioBufs = new UiFrame1();
			this.TextSamplesPerBuf = new System.Windows.Forms.TextBox();
			this.LabelSamplsPerBuf = new System.Windows.Forms.Label();
			this.SliderAudioBuffersIn = new asUiCtrls.Slider();
			this.SliderAudioBuffersOut = new asUiCtrls.Slider();
			this.LabelAudioBufsOut = new System.Windows.Forms.Label();
			this.LabelAudioBufsIn = new System.Windows.Forms.Label();
			this.TextTmp = new System.Windows.Forms.TextBox();
			this.CheckFloatingPointMixing = new System.Windows.Forms.CheckBox();
			this.CheckLimitRecordTime = new System.Windows.Forms.CheckBox();
			this.ComboMultiFileRec = new System.Windows.Forms.ComboBox();
			this.FrameMultiFileRec = new UiFrame1();
			this.TextMultiFileRecTotal = new System.Windows.Forms.TextBox();
			this.TextMultiFileRecPerFile = new System.Windows.Forms.TextBox();
			this.LabelTotalRecordTime = new System.Windows.Forms.Label();
			this.LabelSingleFile = new System.Windows.Forms.Label();
			this.CmdTestFullDuplex = new System.Windows.Forms.Button();
			this.CmdCreateAudioDiagnosticFile = new System.Windows.Forms.Button();
			this.FrameVU = new UiFrame1();
			this.CheckVuRecPerTrack = new System.Windows.Forms.CheckBox();
			this.CheckVuMonitorAudioSrc = new System.Windows.Forms.CheckBox();
			this.CheckVuMonitorAudioEffects = new System.Windows.Forms.CheckBox();
			this.CheckVuPlayPerTrack = new System.Windows.Forms.CheckBox();
			this.CheckVuPlayMaster = new System.Windows.Forms.CheckBox();
			this.ClrLblGraphFg = new System.Windows.Forms.Label();
			this.ClrPictGraphFg = new System.Windows.Forms.PictureBox();
			this.ClrLblGraphBg = new System.Windows.Forms.Label();
			this.ClrPictGraphBg = new System.Windows.Forms.PictureBox();
			this.ClrLblGraphText = new System.Windows.Forms.Label();
			this.ClrPictGraphText = new System.Windows.Forms.PictureBox();
			this.ComboRecMidi = new System.Windows.Forms.ComboBox();
			this.LabelActionMidi = new System.Windows.Forms.Label();
			this.ComboActionMidi = new System.Windows.Forms.ComboBox();
			this.MidiEventLabel1 = new System.Windows.Forms.Label();
			this.MidiEventLabel2 = new System.Windows.Forms.Label();
			this.CheckOnTriggers = new System.Windows.Forms.CheckBox();
			this.CheckRecNoRests = new System.Windows.Forms.CheckBox();
			this.CheckStopSendsAllNotesOff = new System.Windows.Forms.CheckBox();
			this.CheckRecAndPlaySysex = new System.Windows.Forms.CheckBox();
			this.CheckRecProgChg = new System.Windows.Forms.CheckBox();
			this.CheckCloseMidiOutWhenNotInUse = new System.Windows.Forms.CheckBox();
			this.CheckSoundFont = new System.Windows.Forms.CheckBox();
			this.LabelVolNewNote = new System.Windows.Forms.Label();
			this.TextVolNoteDefault = new System.Windows.Forms.TextBox();
			this.CmdMidiSync = new System.Windows.Forms.Button();
			this.ClrLblStaffBg = new System.Windows.Forms.Label();
			this.ClrPictStaffBg = new System.Windows.Forms.PictureBox();
			this.CheckDoReMi = new System.Windows.Forms.CheckBox();
			this.CheckPlaySwipe = new System.Windows.Forms.CheckBox();
			this.CheckShowDottedRests = new System.Windows.Forms.CheckBox();
			this.CheckEnableBeams = new System.Windows.Forms.CheckBox();
			this.CheckAntiAlias = new System.Windows.Forms.CheckBox();
			this.CheckClickToInsertNote = new System.Windows.Forms.CheckBox();
			this.CheckAutoTie = new System.Windows.Forms.CheckBox();
			this.FrameTicksPerQNote = new UiFrame1();
			this.LabelTicksPerQNote = new System.Windows.Forms.Label();
			this.TextTicksPerQNoteNew = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.TextTicksPerQNoteCur = new System.Windows.Forms.TextBox();
			
			this.ts.SuspendLayout();
			this.tsGeneral.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ClrPictAsBg)).BeginInit();
			this.FrameShortcutKeys.SuspendLayout();
			this.FrameTemplate.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ClrPictPianoRoll)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ClrPictAutoFg)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ClrPictAutoBg)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ClrPictActiveTrkBg)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ClrPictInactiveTrkBg)).BeginInit();
			this.FrameSaveFolder.SuspendLayout();
			this.tsAudio.SuspendLayout();
			this.FrameAudioBufs.SuspendLayout();
			this.FrameMultiFileRec.SuspendLayout();
			this.FrameVU.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ClrPictGraphFg)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ClrPictGraphBg)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ClrPictGraphText)).BeginInit();
			this.tsMidi.SuspendLayout();
			this.tsStaff.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ClrPictStaffBg)).BeginInit();
			this.FrameTicksPerQNote.SuspendLayout();
			base.SuspendLayout();
			
			// ts
			
			this.ts.Controls.Add(this.tsGeneral);
			this.ts.Controls.Add(this.tsAudio);
			this.ts.Controls.Add(this.tsMidi);
			this.ts.Controls.Add(this.tsStaff);
			this.ts.Location = new System.Drawing.Point(0, 0);
			this.ts.Name = "ts";
			this.ts.SelectedIndex = 0;
			this.ts.Size = new System.Drawing.Size(721, 393);
			this.ts.TabIndex = 0;
			this.ts.SelectedIndexChanged += new System.EventHandler(this.ts_SelectedIndexChanged);
			
			// tsGeneral
			
			this.tsGeneral.Controls.Add(this.CheckForNewVersionAtStartup);
			this.tsGeneral.Controls.Add(this.ClrLblAsBg);
			this.tsGeneral.Controls.Add(this.ClrPictAsBg);
			this.tsGeneral.Controls.Add(this.FrameShortcutKeys);
			this.tsGeneral.Controls.Add(this.FrameTemplate);
			this.tsGeneral.Controls.Add(this.ClrLblBgInactiveTrk);
			this.tsGeneral.Controls.Add(this.ClrLblBgActiveTrk);
			this.tsGeneral.Controls.Add(this.ClrLblAutoBg);
			this.tsGeneral.Controls.Add(this.CheckEnableRewire);
			this.tsGeneral.Controls.Add(this.CmdFont);
			this.tsGeneral.Controls.Add(this.CheckReloadSongOnStartup);
			this.tsGeneral.Controls.Add(this.CheckHelp);
			this.tsGeneral.Controls.Add(this.CheckCreateLogFile);
			this.tsGeneral.Controls.Add(this.CheckEnableBeeps);
			this.tsGeneral.Controls.Add(this.CheckVol127);
			this.tsGeneral.Controls.Add(this.CheckEnableDuplex);
			this.tsGeneral.Controls.Add(this.CheckTrkNotes);
			this.tsGeneral.Controls.Add(this.ClrLblPianoRoll);
			this.tsGeneral.Controls.Add(this.ClrPictPianoRoll);
			this.tsGeneral.Controls.Add(this.ClrLblAutoFg);
			this.tsGeneral.Controls.Add(this.ClrPictAutoFg);
			this.tsGeneral.Controls.Add(this.ClrPictAutoBg);
			this.tsGeneral.Controls.Add(this.ClrPictActiveTrkBg);
			this.tsGeneral.Controls.Add(this.ClrPictInactiveTrkBg);
			this.tsGeneral.Controls.Add(this.CheckDelayRecording);
			this.tsGeneral.Controls.Add(this.CmdUninstallAcc);
			this.tsGeneral.Controls.Add(this.CmdResetSettings);
			this.tsGeneral.Controls.Add(this.CmdMidFilePlayer);
			this.tsGeneral.Controls.Add(this.LabelUndoLevels);
			this.tsGeneral.Controls.Add(this.TextUndoCount);
			this.tsGeneral.Controls.Add(this.FrameSaveFolder);
			this.tsGeneral.Location = new System.Drawing.Point(4, 22);
			this.tsGeneral.Name = "tsGeneral";
			this.tsGeneral.Size = new System.Drawing.Size(713, 367);
			this.tsGeneral.TabIndex = 0;
			this.tsGeneral.Text = "General";
			this.tsGeneral.Paint += new System.Windows.Forms.PaintEventHandler(PaintDivider);
			
			// tsAudio
			
			this.tsAudio.Controls.Add(this.ComboDefaultAudio);
			this.tsAudio.Controls.Add(this.CmdAudioSubsystem);
			this.tsAudio.Controls.Add(this.LabelMlMixer);
			this.tsAudio.Controls.Add(this.ComboMlMixer);
			this.tsAudio.Controls.Add(this.FrameAudioBufs);
			this.tsAudio.Controls.Add(this.TextTmp);
			this.tsAudio.Controls.Add(this.CheckFloatingPointMixing);
			this.tsAudio.Controls.Add(this.CheckLimitRecordTime);
			this.tsAudio.Controls.Add(this.ComboMultiFileRec);
			this.tsAudio.Controls.Add(this.FrameMultiFileRec);
			this.tsAudio.Controls.Add(this.CmdTestFullDuplex);
			this.tsAudio.Controls.Add(this.CmdCreateAudioDiagnosticFile);
			this.tsAudio.Controls.Add(this.FrameVU);
			this.tsAudio.Controls.Add(this.ClrLblGraphFg);
			this.tsAudio.Controls.Add(this.ClrPictGraphFg);
			this.tsAudio.Controls.Add(this.ClrLblGraphBg);
			this.tsAudio.Controls.Add(this.ClrPictGraphBg);
			this.tsAudio.Controls.Add(this.ClrLblGraphText);
			this.tsAudio.Controls.Add(this.ClrPictGraphText);
			this.tsAudio.Location = new System.Drawing.Point(4, 22);
			this.tsAudio.Name = "tsAudio";
			this.tsAudio.Size = new System.Drawing.Size(713, 367);
			this.tsAudio.TabIndex = 1;
			this.tsAudio.Text = "Audio";
			
			// tsMidi
			
			this.tsMidi.Controls.Add(this.FrameTicksPerQNote);
			this.tsMidi.Controls.Add(this.ComboRecMidi);
			this.tsMidi.Controls.Add(this.LabelActionMidi);
			this.tsMidi.Controls.Add(this.ComboActionMidi);
			this.tsMidi.Controls.Add(this.MidiEventLabel1);
			this.tsMidi.Controls.Add(this.MidiEventLabel2);
			this.tsMidi.Controls.Add(this.CheckOnTriggers);
			this.tsMidi.Controls.Add(this.CheckRecNoRests);
			this.tsMidi.Controls.Add(this.CheckStopSendsAllNotesOff);
			this.tsMidi.Controls.Add(this.CheckRecAndPlaySysex);
			this.tsMidi.Controls.Add(this.CheckRecProgChg);
			this.tsMidi.Controls.Add(this.CheckCloseMidiOutWhenNotInUse);
			this.tsMidi.Controls.Add(this.CheckSoundFont);
			this.tsMidi.Controls.Add(this.LabelVolNewNote);
			this.tsMidi.Controls.Add(this.TextVolNoteDefault);
			this.tsMidi.Controls.Add(this.CmdMidiSync);
			this.tsMidi.Location = new System.Drawing.Point(4, 22);
			this.tsMidi.Name = "tsMidi";
			this.tsMidi.Size = new System.Drawing.Size(713, 367);
			this.tsMidi.TabIndex = 2;
			this.tsMidi.Text = "MIDI";
			this.tsMidi.Paint += new System.Windows.Forms.PaintEventHandler(PaintDivider);
			
			// tsStaff
			
			this.tsStaff.Controls.Add(this.ClrLblStaffBg);
			this.tsStaff.Controls.Add(this.ClrPictStaffBg);
			this.tsStaff.Controls.Add(this.CheckDoReMi);
			this.tsStaff.Controls.Add(this.CheckPlaySwipe);
			this.tsStaff.Controls.Add(this.CheckShowDottedRests);
			this.tsStaff.Controls.Add(this.CheckEnableBeams);
			this.tsStaff.Controls.Add(this.CheckAntiAlias);
			this.tsStaff.Controls.Add(this.CheckClickToInsertNote);
			this.tsStaff.Controls.Add(this.CheckAutoTie);
			this.tsStaff.Location = new System.Drawing.Point(4, 22);
			this.tsStaff.Name = "tsStaff";
			this.tsStaff.Size = new System.Drawing.Size(713, 367);
			this.tsStaff.TabIndex = 3;
			this.tsStaff.Text = "Staff";
			
			// CheckForNewVersionAtStartup
			
			this.CheckForNewVersionAtStartup.AutoSize = true;
			this.CheckForNewVersionAtStartup.Location = new System.Drawing.Point(242, 153);
			this.CheckForNewVersionAtStartup.Name = "CheckForNewVersionAtStartup";
			this.CheckForNewVersionAtStartup.Size = new System.Drawing.Size(230, 17);
			this.CheckForNewVersionAtStartup.TabIndex = 13;
			this.CheckForNewVersionAtStartup.Text = "Check for new version when program starts";
			this.CheckForNewVersionAtStartup.Click += new System.EventHandler(this.CheckForNewVersionAtStartup_Click);
			
			// ClrLblAsBg
			
			this.ClrLblAsBg.AutoSize = true;
			this.ClrLblAsBg.Location = new System.Drawing.Point(512, 53);
			this.ClrLblAsBg.Name = "ClrLblAsBg";
			this.ClrLblAsBg.Size = new System.Drawing.Size(156, 13);
			this.ClrLblAsBg.TabIndex = 14;
			this.ClrLblAsBg.Text = "Anvil Studio\'s background color";
			
			// ClrPictAsBg
			
			this.ClrPictAsBg.Location = new System.Drawing.Point(490, 52);
			this.ClrPictAsBg.Name = "ClrPictAsBg";
			this.ClrPictAsBg.Size = new System.Drawing.Size(14, 14);
			this.ClrPictAsBg.TabIndex = 15;
			this.ClrPictAsBg.TabStop = false;
			
			// FrameShortcutKeys
			
			this.FrameShortcutKeys.Controls.Add(this.ComboKey);
			this.FrameShortcutKeys.Controls.Add(this.CmdMoreShortcuts);
			this.FrameShortcutKeys.Controls.Add(this.ComboActionKybd);
			this.FrameShortcutKeys.Location = new System.Drawing.Point(8, 203);
			this.FrameShortcutKeys.Name = "FrameShortcutKeys";
			this.FrameShortcutKeys.Size = new System.Drawing.Size(463, 46);
			this.FrameShortcutKeys.TabIndex = 16;
			this.FrameShortcutKeys.TabStop = false;
			this.FrameShortcutKeys.Text = "Shortcut keys";

			// ComboKey
			
			this.ComboKey.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboKey.Location = new System.Drawing.Point(276, 19);
			this.ComboKey.Name = "ComboKey";
			this.ComboKey.Size = new System.Drawing.Size(70, 21);
			this.ComboKey.TabIndex = 18;
			ToolTip1.SetToolTip(this.ComboKey, "Ctrl Key event that triggers this action");
			this.ComboKey.SelectedIndexChanged += new System.EventHandler(this.ComboKey_SelectedIndexChanged);
			
			// CmdMoreShortcuts
			
			this.CmdMoreShortcuts.Location = new System.Drawing.Point(352, 15);
			this.CmdMoreShortcuts.Name = "CmdMoreShortcuts";
			this.CmdMoreShortcuts.Size = new System.Drawing.Size(102, 25);
			this.CmdMoreShortcuts.TabIndex = 19;
			this.CmdMoreShortcuts.Text = "Recording...";
			ToolTip1.SetToolTip(this.CmdMoreShortcuts, "Define recording shortcuts");
			this.CmdMoreShortcuts.UseVisualStyleBackColor = true;
			this.CmdMoreShortcuts.Click += new System.EventHandler(this.CmdMoreShortcuts_Click);
			
			// ComboActionKybd
			
			this.ComboActionKybd.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboActionKybd.Location = new System.Drawing.Point(6, 19);
			this.ComboActionKybd.Name = "ComboActionKybd";
			this.ComboActionKybd.Size = new System.Drawing.Size(253, 21);
			this.ComboActionKybd.TabIndex = 17;
			this.ComboActionKybd.SelectedIndexChanged += new System.EventHandler(this.ComboActionKybd_SelectedIndexChanged);
			
			// FrameTemplate
			
			this.FrameTemplate.Controls.Add(this.CheckNoTemplate);
			this.FrameTemplate.Controls.Add(this.TextPathTemplate);
			this.FrameTemplate.Controls.Add(this.CmdBrowseTemplate);
			this.FrameTemplate.Location = new System.Drawing.Point(8, 255);
			this.FrameTemplate.Name = "FrameTemplate";
			this.FrameTemplate.Size = new System.Drawing.Size(466, 53);
			this.FrameTemplate.TabIndex = 20;
			this.FrameTemplate.TabStop = false;
			this.FrameTemplate.Text = "Template file (File / New menu creates a new copy of this file)";
			
			// CheckNoTemplate
			
			this.CheckNoTemplate.AutoSize = true;
			this.CheckNoTemplate.Location = new System.Drawing.Point(8, 19);
			this.CheckNoTemplate.Name = "CheckNoTemplate";
			this.CheckNoTemplate.Size = new System.Drawing.Size(99, 17);
			this.CheckNoTemplate.TabIndex = 21;
			this.CheckNoTemplate.Text = "No template file";
			this.ToolTip1.SetToolTip(this.CheckNoTemplate, "When not checked, File / New creates an empty song file.");
			this.CheckNoTemplate.CheckedChanged += new System.EventHandler(this.CheckNoTemplate_CheckedChanged);
			
			// TextPathTemplate
			
			this.TextPathTemplate.Location = new System.Drawing.Point(111, 19);
			this.TextPathTemplate.Name = "TextPathTemplate";
			this.TextPathTemplate.ReadOnly = true;
			this.TextPathTemplate.Size = new System.Drawing.Size(273, 20);
			this.TextPathTemplate.TabIndex = 22;
			this.TextPathTemplate.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			
			// CmdBrowseTemplate
			
			this.CmdBrowseTemplate.Location = new System.Drawing.Point(391, 17);
			this.CmdBrowseTemplate.Name = "CmdBrowseTemplate";
			this.CmdBrowseTemplate.Size = new System.Drawing.Size(66, 23);
			this.CmdBrowseTemplate.TabIndex = 23;
			this.CmdBrowseTemplate.Text = "Browse...";
			this.CmdBrowseTemplate.UseVisualStyleBackColor = true;
			this.CmdBrowseTemplate.Click += new System.EventHandler(this.CmdBrowseTemplate_Click);
			
			// ClrLblBgInactiveTrk
			
			this.ClrLblBgInactiveTrk.AutoSize = true;
			this.ClrLblBgInactiveTrk.Location = new System.Drawing.Point(511, 153);
			this.ClrLblBgInactiveTrk.Name = "ClrLblBgInactiveTrk";
			this.ClrLblBgInactiveTrk.Size = new System.Drawing.Size(165, 13);
			this.ClrLblBgInactiveTrk.TabIndex = 21;
			this.ClrLblBgInactiveTrk.Text = "Inactive track\'s background color";
			
			// ClrLblBgActiveTrk
			
			this.ClrLblBgActiveTrk.AutoSize = true;
			this.ClrLblBgActiveTrk.Location = new System.Drawing.Point(511, 128);
			this.ClrLblBgActiveTrk.Name = "ClrLblBgActiveTrk";
			this.ClrLblBgActiveTrk.Size = new System.Drawing.Size(157, 13);
			this.ClrLblBgActiveTrk.TabIndex = 22;
			this.ClrLblBgActiveTrk.Text = "Active track\'s background color";
			
			// ClrLblAutoBg
			
			this.ClrLblAutoBg.AutoSize = true;
			this.ClrLblAutoBg.Location = new System.Drawing.Point(511, 103);
			this.ClrLblAutoBg.Name = "ClrLblAutoBg";
			this.ClrLblAutoBg.Size = new System.Drawing.Size(176, 13);
			this.ClrLblAutoBg.TabIndex = 23;
			this.ClrLblAutoBg.Text = "Automation graph background color";
			
			// CheckEnableRewire
			
			this.CheckEnableRewire.AutoSize = true;
			this.CheckEnableRewire.Location = new System.Drawing.Point(242, 128);
			this.CheckEnableRewire.Name = "CheckEnableRewire";
			this.CheckEnableRewire.Size = new System.Drawing.Size(130, 17);
			this.CheckEnableRewire.TabIndex = 12;
			this.CheckEnableRewire.Text = "Enable ReWire mixing";
			this.ToolTip1.SetToolTip(this.CheckEnableRewire, "See www.Propellerhead.se/rewire for a description of ReWire");
			this.CheckEnableRewire.Click += new System.EventHandler(this.CheckEnableRewire_Click);
			
			// CmdFont
			
			this.CmdFont.Location = new System.Drawing.Point(11, 12);
			this.CmdFont.Name = "CmdFont";
			this.CmdFont.Size = new System.Drawing.Size(65, 25);
			this.CmdFont.TabIndex = 1;
			this.CmdFont.Text = "Font...";
			this.ToolTip1.SetToolTip(this.CmdFont, "Select Anvil Studio\'s font - perhaps larger for easier reading.");
			this.CmdFont.UseVisualStyleBackColor = true;
			this.CmdFont.Click += new System.EventHandler(this.CmdFont_Click);
			
			// CheckReloadSongOnStartup
			
			this.CheckReloadSongOnStartup.AutoSize = true;
			this.CheckReloadSongOnStartup.Location = new System.Drawing.Point(11, 53);
			this.CheckReloadSongOnStartup.Name = "CheckReloadSongOnStartup";
			this.CheckReloadSongOnStartup.Size = new System.Drawing.Size(194, 17);
			this.CheckReloadSongOnStartup.TabIndex = 4;
			this.CheckReloadSongOnStartup.Text = "Reload most recent song at start-up";
			this.ToolTip1.SetToolTip(this.CheckReloadSongOnStartup, "Most recent song gets loaded when the program starts");
			this.CheckReloadSongOnStartup.Click += new System.EventHandler(this.CheckReloadSongOnStartup_Click);
			
			// CheckHelp
			
			this.CheckHelp.AutoSize = true;
			this.CheckHelp.Location = new System.Drawing.Point(11, 78);
			this.CheckHelp.Name = "CheckHelp";
			this.CheckHelp.Size = new System.Drawing.Size(208, 17);
			this.CheckHelp.TabIndex = 5;
			this.CheckHelp.Text = "Show Help at the bottom of the screen";
			this.ToolTip1.SetToolTip(this.CheckHelp, "Turn this off if the documentation at the bottom of each screen is too slow, or if it becomes annoying.");
			this.CheckHelp.Click += new System.EventHandler(this.CheckHelp_Click);
			
			// CheckCreateLogFile
			
			this.CheckCreateLogFile.AutoSize = true;
			this.CheckCreateLogFile.Location = new System.Drawing.Point(11, 103);
			this.CheckCreateLogFile.Name = "CheckCreateLogFile";
			this.CheckCreateLogFile.Size = new System.Drawing.Size(168, 17);
			this.CheckCreateLogFile.TabIndex = 6;
			this.CheckCreateLogFile.Text = "Always create a diagnostic file";
			this.CheckCreateLogFile.Click += new System.EventHandler(this.CheckCreateLogFile_Click);
			
			// CheckEnableBeeps
			
			this.CheckEnableBeeps.AutoSize = true;
			this.CheckEnableBeeps.Location = new System.Drawing.Point(11, 128);
			this.CheckEnableBeeps.Name = "CheckEnableBeeps";
			this.CheckEnableBeeps.Size = new System.Drawing.Size(131, 17);
			this.CheckEnableBeeps.TabIndex = 7;
			this.CheckEnableBeeps.Text = "Enable warning beeps";
			this.ToolTip1.SetToolTip(this.CheckEnableBeeps, "Uncheck if you don\'t want to hear warning sounds");
			this.CheckEnableBeeps.Click += new System.EventHandler(this.CheckEnableBeeps_Click);
			
			// CheckVol127
			
			this.CheckVol127.AutoSize = true;
			this.CheckVol127.Location = new System.Drawing.Point(11, 153);
			this.CheckVol127.Name = "CheckVol127";
			this.CheckVol127.Size = new System.Drawing.Size(174, 17);
			this.CheckVol127.TabIndex = 8;
			this.CheckVol127.Text = "All volumes range from 0 to 127";
			this.ToolTip1.SetToolTip(this.CheckVol127, "If not set, volumes are displayed as ranging from 0 to 100");
			this.CheckVol127.Click += new System.EventHandler(this.CheckVol127_Click);
			
			// CheckEnableDuplex
			
			this.CheckEnableDuplex.AutoSize = true;
			this.CheckEnableDuplex.Location = new System.Drawing.Point(242, 53);
			this.CheckEnableDuplex.Name = "CheckEnableDuplex";
			this.CheckEnableDuplex.Size = new System.Drawing.Size(189, 17);
			this.CheckEnableDuplex.TabIndex = 9;
			this.CheckEnableDuplex.Text = "Enable Full-Duplex Soundcard test";
			this.ToolTip1.SetToolTip(this.CheckEnableDuplex, "Uncheck if you think you have a full-duplex sound card, but Anvil Studio says that you do not.");
			this.CheckEnableDuplex.Click += new System.EventHandler(this.CheckEnableDuplex_Click);
			
			// CheckTrkNotes
			
			this.CheckTrkNotes.AutoSize = true;
			this.CheckTrkNotes.Location = new System.Drawing.Point(242, 78);
			this.CheckTrkNotes.Name = "CheckTrkNotes";
			this.CheckTrkNotes.Size = new System.Drawing.Size(220, 17);
			this.CheckTrkNotes.TabIndex = 10;
			this.CheckTrkNotes.Text = "Show notes for all tracks on Mixer screen";
			this.ToolTip1.SetToolTip(this.CheckTrkNotes, "Zoomed out view of notes helps locate a measure");
			this.CheckTrkNotes.Click += new System.EventHandler(this.CheckTrkNotes_Click);

			// ClrLblPianoRoll
			
			this.ClrLblPianoRoll.AutoSize = true;
			this.ClrLblPianoRoll.Location = new System.Drawing.Point(510, 180);
			this.ClrLblPianoRoll.Name = "ClrLblPianoRoll";
			this.ClrLblPianoRoll.Size = new System.Drawing.Size(152, 13);
			this.ClrLblPianoRoll.TabIndex = 24;
			this.ClrLblPianoRoll.Text = "Piano Roll / Rhythm note color";
			
			// ClrPictPianoRoll
			
			this.ClrPictPianoRoll.Location = new System.Drawing.Point(490, 177);
			this.ClrPictPianoRoll.Name = "ClrPictPianoRoll";
			this.ClrPictPianoRoll.Size = new System.Drawing.Size(14, 14);
			this.ClrPictPianoRoll.TabIndex = 25;
			this.ClrPictPianoRoll.TabStop = false;
			
			// ClrLblAutoFg
			
			this.ClrLblAutoFg.AutoSize = true;
			this.ClrLblAutoFg.Location = new System.Drawing.Point(512, 78);
			this.ClrLblAutoFg.Name = "ClrLblAutoFg";
			this.ClrLblAutoFg.Size = new System.Drawing.Size(170, 13);
			this.ClrLblAutoFg.TabIndex = 26;
			this.ClrLblAutoFg.Text = "Automation graph foreground color";
			
			// ClrPictAutoFg
			
			this.ClrPictAutoFg.Location = new System.Drawing.Point(489, 77);
			this.ClrPictAutoFg.Name = "ClrPictAutoFg";
			this.ClrPictAutoFg.Size = new System.Drawing.Size(14, 14);
			this.ClrPictAutoFg.TabIndex = 27;
			this.ClrPictAutoFg.TabStop = false;
			
			// ClrPictAutoBg
			
			this.ClrPictAutoBg.Location = new System.Drawing.Point(489, 102);
			this.ClrPictAutoBg.Name = "ClrPictAutoBg";
			this.ClrPictAutoBg.Size = new System.Drawing.Size(14, 14);
			this.ClrPictAutoBg.TabIndex = 28;
			this.ClrPictAutoBg.TabStop = false;
			
			// ClrPictActiveTrkBg
			
			this.ClrPictActiveTrkBg.Location = new System.Drawing.Point(489, 127);
			this.ClrPictActiveTrkBg.Name = "ClrPictActiveTrkBg";
			this.ClrPictActiveTrkBg.Size = new System.Drawing.Size(14, 14);
			this.ClrPictActiveTrkBg.TabIndex = 29;
			this.ClrPictActiveTrkBg.TabStop = false;
			
			// ClrPictInactiveTrkBg
			
			this.ClrPictInactiveTrkBg.Location = new System.Drawing.Point(489, 152);
			this.ClrPictInactiveTrkBg.Name = "ClrPictInactiveTrkBg";
			this.ClrPictInactiveTrkBg.Size = new System.Drawing.Size(14, 14);
			this.ClrPictInactiveTrkBg.TabIndex = 30;
			this.ClrPictInactiveTrkBg.TabStop = false;
			
			// CheckDelayRecording
			
			this.CheckDelayRecording.AutoSize = true;
			this.CheckDelayRecording.Location = new System.Drawing.Point(242, 103);
			this.CheckDelayRecording.Name = "CheckDelayRecording";
			this.CheckDelayRecording.Size = new System.Drawing.Size(150, 17);
			this.CheckDelayRecording.TabIndex = 11;
			this.CheckDelayRecording.Text = "Delay Recording start time";
			this.ToolTip1.SetToolTip(this.CheckDelayRecording, "E.g. for unattended recording of a radio program.");
			this.CheckDelayRecording.Click += new System.EventHandler(this.CheckDelayRecording_Click);
			
			// CmdUninstallAcc
			
			this.CmdUninstallAcc.Location = new System.Drawing.Point(82, 12);
			this.CmdUninstallAcc.Name = "CmdUninstallAcc";
			this.CmdUninstallAcc.Size = new System.Drawing.Size(154, 25);
			this.CmdUninstallAcc.TabIndex = 2;
			this.CmdUninstallAcc.Text = "Uninstall All Accessories";
			ToolTip1.SetToolTip(this.CmdUninstallAcc, "This uninstalls all optional Anvil Studio accessories");
			this.CmdUninstallAcc.UseVisualStyleBackColor = true;
			this.CmdUninstallAcc.Click += new System.EventHandler(this.CmdUninstallAcc_Click);
			
			// CmdResetSettings
			
			this.CmdResetSettings.Location = new System.Drawing.Point(242, 12);
			this.CmdResetSettings.Name = "CmdResetSettings";
			this.CmdResetSettings.Size = new System.Drawing.Size(240, 25);
			this.CmdResetSettings.TabIndex = 3;
			this.CmdResetSettings.Text = "Reset All Options to initial settings";
			ToolTip1.SetToolTip(this.CmdResetSettings, "Try pressing this if Anvil Studio doesn\'t work as well as it did after it was initially installed.");
			this.CmdResetSettings.UseVisualStyleBackColor = true;
			this.CmdResetSettings.Click += new System.EventHandler(this.CmdResetSettings_Click);
			
			// CmdMidFilePlayer
			
			this.CmdMidFilePlayer.Location = new System.Drawing.Point(488, 12);
			this.CmdMidFilePlayer.Name = "CmdMidFilePlayer";
			this.CmdMidFilePlayer.Size = new System.Drawing.Size(240, 25);
			this.CmdMidFilePlayer.TabIndex = 3;
			this.CmdMidFilePlayer.Text = "Make Anvil Studio my .MID file player";
			ToolTip1.SetToolTip(this.CmdMidFilePlayer, "So that clicking on .MID files in Windows Explorer causes Anvil Studio to load and play the file.");
			this.CmdMidFilePlayer.UseVisualStyleBackColor = true;
			this.CmdMidFilePlayer.Click += new System.EventHandler(this.CmdMidFilePlayer_Click);
			
			// LabelUndoLevels
			
			this.LabelUndoLevels.AutoSize = true;
			this.LabelUndoLevels.Location = new System.Drawing.Point(340, 180);
			this.LabelUndoLevels.Name = "LabelUndoLevels";
			this.LabelUndoLevels.Size = new System.Drawing.Size(63, 13);
			this.LabelUndoLevels.TabIndex = 31;
			this.LabelUndoLevels.Text = "Undo count";
			
			// TextUndoCount
			
			this.TextUndoCount.Location = new System.Drawing.Point(409, 177);
			this.TextUndoCount.Name = "TextUndoCount";
			this.TextUndoCount.Size = new System.Drawing.Size(53, 20);
			this.TextUndoCount.TabIndex = 15;
			ToolTip1.SetToolTip(this.TextUndoCount, "Number of actions that can be undone by the Edit / Undo menu");
			this.TextUndoCount.Leave += new System.EventHandler(TextUndoCount_LostFocus);
			
			// FrameSaveFolder
			
			this.FrameSaveFolder.Controls.Add(this.TextDefaultFolder);
			this.FrameSaveFolder.Controls.Add(this.CmdBrowseSaveFolder);
			this.FrameSaveFolder.Controls.Add(this.CheckSaveWhereLastLoadedSaved);
			this.FrameSaveFolder.Location = new System.Drawing.Point(8, 311);
			this.FrameSaveFolder.Name = "FrameSaveFolder";
			this.FrameSaveFolder.Size = new System.Drawing.Size(466, 53);
			this.FrameSaveFolder.TabIndex = 24;
			this.FrameSaveFolder.TabStop = false;
			this.FrameSaveFolder.Text = "Default folder for loading and saving songs";
			
			// TextDefaultFolder
			
			this.TextDefaultFolder.Location = new System.Drawing.Point(151, 19);
			this.TextDefaultFolder.Name = "TextDefaultFolder";
			this.TextDefaultFolder.ReadOnly = true;
			this.TextDefaultFolder.Size = new System.Drawing.Size(233, 20);
			this.TextDefaultFolder.TabIndex = 26;
			this.TextDefaultFolder.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			
			// CmdBrowseSaveFolder
			
			this.CmdBrowseSaveFolder.Location = new System.Drawing.Point(391, 17);
			this.CmdBrowseSaveFolder.Name = "CmdBrowseSaveFolder";
			this.CmdBrowseSaveFolder.Size = new System.Drawing.Size(66, 25);
			this.CmdBrowseSaveFolder.TabIndex = 27;
			this.CmdBrowseSaveFolder.Text = "Browse...";
			this.CmdBrowseSaveFolder.UseVisualStyleBackColor = true;
			this.CmdBrowseSaveFolder.Click += new System.EventHandler(this.CmdBrowseSaveFolder_Click);
			
			// CheckSaveWhereLastLoadedSaved
			
			this.CheckSaveWhereLastLoadedSaved.Location = new System.Drawing.Point(8, 14);
			this.CheckSaveWhereLastLoadedSaved.Name = "CheckSaveWhereLastLoadedSaved";
			this.CheckSaveWhereLastLoadedSaved.Size = new System.Drawing.Size(137, 37);
			this.CheckSaveWhereLastLoadedSaved.TabIndex = 25;
			this.CheckSaveWhereLastLoadedSaved.Text = "where last song was loaded or saved";
			this.ToolTip1.SetToolTip(this.CheckSaveWhereLastLoadedSaved, "When checked, the default folder changes every time you load or save a song file.");
			this.CheckSaveWhereLastLoadedSaved.Click += new System.EventHandler(this.CheckSaveWhereLastLoadedSaved_Click);
			
			// ComboDefaultAudio
			
			this.ComboDefaultAudio.FormattingEnabled = true;
			this.ComboDefaultAudio.Items.AddRange(new object[] {
			"New audio tracks are mono, mixed output is mono",
			"New audio tracks are mono, mixed output is stereo",
			"New audio tracks are stereo, mixed output is stereo"});
			this.ComboDefaultAudio.Location = new System.Drawing.Point(248, 256);
			this.ComboDefaultAudio.Name = "ComboDefaultAudio";
			this.ComboDefaultAudio.Size = new System.Drawing.Size(271, 21);
			this.ComboDefaultAudio.TabIndex = 85;
			this.ComboDefaultAudio.SelectedIndexChanged += new System.EventHandler(this.ComboDefaultAudio_SelectedIndexChanged);
			
			// CmdAudioSubsystem
			
			this.CmdAudioSubsystem.Location = new System.Drawing.Point(8, 21);
			this.CmdAudioSubsystem.Name = "CmdAudioSubsystem";
			this.CmdAudioSubsystem.Size = new System.Drawing.Size(219, 22);
			this.CmdAudioSubsystem.TabIndex = 0;
			this.CmdAudioSubsystem.Text = "ASIO, VST, DirectX Effects plugins...";
			this.CmdAudioSubsystem.UseVisualStyleBackColor = true;
			this.CmdAudioSubsystem.Click += new System.EventHandler(this.CmdAudioSubsystem_Click);
			
			// LabelMlMixer
			
			this.LabelMlMixer.Location = new System.Drawing.Point(8, 50);
			this.LabelMlMixer.Name = "LabelMlMixer";
			this.LabelMlMixer.Size = new System.Drawing.Size(65, 22);
			this.LabelMlMixer.TabIndex = 1;
			this.LabelMlMixer.Text = "Mix Source";
			
			// ComboMlMixer
			
			this.ComboMlMixer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboMlMixer.Location = new System.Drawing.Point(73, 51);
			this.ComboMlMixer.Name = "ComboMlMixer";
			this.ComboMlMixer.Size = new System.Drawing.Size(154, 21);
			this.ComboMlMixer.TabIndex = 2;
			this.ToolTip1.SetToolTip(this.ComboMlMixer, "Audio Source that lets you record the Soundcard\'s Mixer Output.");
			this.ComboMlMixer.SelectedIndexChanged += new System.EventHandler(this.ComboMlMixer_SelectedIndexChanged);
			
			// FrameAudioBufs
			
			this.FrameAudioBufs.Controls.Add(this.TextSamplesPerBuf);
			this.FrameAudioBufs.Controls.Add(this.LabelSamplsPerBuf);
			this.FrameAudioBufs.Controls.Add(this.SliderAudioBuffersIn);
			this.FrameAudioBufs.Controls.Add(this.SliderAudioBuffersOut);
			this.FrameAudioBufs.Controls.Add(this.LabelAudioBufsOut);
			this.FrameAudioBufs.Controls.Add(this.LabelAudioBufsIn);
			this.FrameAudioBufs.Location = new System.Drawing.Point(8, 77);
			this.FrameAudioBufs.Name = "FrameAudioBufs";
			this.FrameAudioBufs.Size = new System.Drawing.Size(219, 74);
			this.FrameAudioBufs.TabIndex = 3;
			this.FrameAudioBufs.TabStop = false;
			this.FrameAudioBufs.Text = "Number of audio buffers";
			
			// TextSamplesPerBuf
			
			this.TextSamplesPerBuf.Location = new System.Drawing.Point(113, 51);
			this.TextSamplesPerBuf.Name = "TextSamplesPerBuf";
			this.TextSamplesPerBuf.Size = new System.Drawing.Size(78, 20);
			this.TextSamplesPerBuf.TabIndex = 5;
			this.TextSamplesPerBuf.Leave += new System.EventHandler(TextSamplesPerBuf_LostFocus);
			
			// LabelSamplsPerBuf
			
			this.LabelSamplsPerBuf.Location = new System.Drawing.Point(8, 55);
			this.LabelSamplsPerBuf.Name = "LabelSamplsPerBuf";
			this.LabelSamplsPerBuf.Size = new System.Drawing.Size(98, 17);
			this.LabelSamplsPerBuf.TabIndex = 4;
			this.LabelSamplsPerBuf.Text = "Samples per buffer";
			this.LabelSamplsPerBuf.TextAlign = System.Drawing.ContentAlignment.TopRight;
			
			// SliderAudioBuffersIn
			
			this.SliderAudioBuffersIn.AutoScale = false;
			this.SliderAudioBuffersIn.BorderColor = System.Drawing.Color.DarkGray;
			this.SliderAudioBuffersIn.Image = 0;
			this.SliderAudioBuffersIn.Location = new System.Drawing.Point(57, 16);
			this.SliderAudioBuffersIn.Maximum = 100;
			this.SliderAudioBuffersIn.Minimum = 0;
			this.SliderAudioBuffersIn.Name = "SliderAudioBuffersIn";
			this.SliderAudioBuffersIn.Sensitivity = 50;
			this.SliderAudioBuffersIn.Size = new System.Drawing.Size(134, 17);
			this.SliderAudioBuffersIn.Style = 0;
			this.SliderAudioBuffersIn.TabIndex = 1;
			ToolTip1.SetToolTip(this.SliderAudioBuffersIn, "Increase this if you hear skips in recorded audio tracks.");
			this.SliderAudioBuffersIn.Value = 0;
			this.SliderAudioBuffersIn.Scroll += new System.Windows.Forms.ScrollEventHandler(this.SliderAudioBuffersIn_Scroll);
			this.SliderAudioBuffersIn.Click += new System.EventHandler(SliderAudioBuffersIn_Click);
			this.SliderAudioBuffersIn.MouseUp += new System.Windows.Forms.MouseEventHandler(SliderAudioBuffersIn_MouseUp);
			this.SliderAudioBuffersIn.ValueChanged += new System.EventHandler(SliderAudioBuffersIn_ValueChanged);
			
			// SliderAudioBuffersOut
			
			this.SliderAudioBuffersOut.AutoScale = false;
			this.SliderAudioBuffersOut.BorderColor = System.Drawing.Color.DarkGray;
			this.SliderAudioBuffersOut.Image = 0;
			this.SliderAudioBuffersOut.Location = new System.Drawing.Point(57, 35);
			this.SliderAudioBuffersOut.Maximum = 100;
			this.SliderAudioBuffersOut.Minimum = 0;
			this.SliderAudioBuffersOut.Name = "SliderAudioBuffersOut";
			this.SliderAudioBuffersOut.Sensitivity = 50;
			this.SliderAudioBuffersOut.Size = new System.Drawing.Size(134, 17);
			this.SliderAudioBuffersOut.Style = 0;
			this.SliderAudioBuffersOut.TabIndex = 3;
			ToolTip1.SetToolTip(this.SliderAudioBuffersOut, "Increase this if you hear skips in audio tracks.  Decrease it for lower Audio and VSTi latency.");
			this.SliderAudioBuffersOut.Value = 0;
			this.SliderAudioBuffersOut.Scroll += new System.Windows.Forms.ScrollEventHandler(this.SliderAudioBuffersOut_Scroll);
			this.SliderAudioBuffersOut.Click += new System.EventHandler(SliderAudioBuffersOut_Click);
			this.SliderAudioBuffersOut.MouseUp += new System.Windows.Forms.MouseEventHandler(SliderAudioBuffersOut_MouseUp);
			this.SliderAudioBuffersOut.ValueChanged += new System.EventHandler(SliderAudioBuffersOut_ValueChanged);
			
			// LabelAudioBufsOut
			
			this.LabelAudioBufsOut.Location = new System.Drawing.Point(8, 35);
			this.LabelAudioBufsOut.Name = "LabelAudioBufsOut";
			this.LabelAudioBufsOut.Size = new System.Drawing.Size(41, 17);
			this.LabelAudioBufsOut.TabIndex = 2;
			this.LabelAudioBufsOut.Text = "Output";
			
			// LabelAudioBufsIn
			
			this.LabelAudioBufsIn.Location = new System.Drawing.Point(8, 16);
			this.LabelAudioBufsIn.Name = "LabelAudioBufsIn";
			this.LabelAudioBufsIn.Size = new System.Drawing.Size(41, 17);
			this.LabelAudioBufsIn.TabIndex = 0;
			this.LabelAudioBufsIn.Text = "Input";
			
			// TextTmp

			this.TextTmp.Location = new System.Drawing.Point(186, 8);
			this.TextTmp.Name = "TextTmp";
			this.TextTmp.ReadOnly = true;
			this.TextTmp.Size = new System.Drawing.Size(22, 20);
			this.TextTmp.TabIndex = 6;
			this.TextTmp.Visible = false;
			
			// CheckFloatingPointMixing
			
			this.CheckFloatingPointMixing.Location = new System.Drawing.Point(8, 158);
			this.CheckFloatingPointMixing.Name = "CheckFloatingPointMixing";
			this.CheckFloatingPointMixing.Size = new System.Drawing.Size(195, 25);
			this.CheckFloatingPointMixing.TabIndex = 4;
			this.CheckFloatingPointMixing.Text = "Floating Point audio mixing";
			this.ToolTip1.SetToolTip(this.CheckFloatingPointMixing, "Setting this results in better sound but can be slow on older computers");
			this.CheckFloatingPointMixing.Click += new System.EventHandler(CheckFloatingPointMixing_Click);
			
			// CheckLimitRecordTime

			this.CheckLimitRecordTime.Location = new System.Drawing.Point(8, 178);
			this.CheckLimitRecordTime.Name = "CheckLimitRecordTime";
			this.CheckLimitRecordTime.Size = new System.Drawing.Size(195, 25);
			this.CheckLimitRecordTime.TabIndex = 5;
			this.CheckLimitRecordTime.Text = "Warn if memory limits record time";
			this.ToolTip1.SetToolTip(this.CheckLimitRecordTime, "When checked, Anvil Studio warns when starting to record an Audio track if recording time will be limited by available memory.");
			this.CheckLimitRecordTime.Click += new System.EventHandler(this.CheckLimitRecordTime_Click);
			
			// ComboMultiFileRec
			
			this.ComboMultiFileRec.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboMultiFileRec.Items.AddRange(new object[] {
			"Stop recording Audio after 1 hour",
			"Stop recording audio after 2 gigabytes",
			"Record audio to multiple song files"});
			this.ComboMultiFileRec.Location = new System.Drawing.Point(8, 250);
			this.ComboMultiFileRec.Name = "ComboMultiFileRec";
			this.ComboMultiFileRec.Size = new System.Drawing.Size(219, 21);
			this.ComboMultiFileRec.TabIndex = 8;
			this.ToolTip1.SetToolTip(this.ComboMultiFileRec, "Determines when recording stops when recording audio tracks");
			this.ComboMultiFileRec.SelectedIndexChanged += new System.EventHandler(this.ComboMultiFileRec_SelectedIndexChanged);
			
			// FrameMultiFileRec
			
			this.FrameMultiFileRec.Controls.Add(this.TextMultiFileRecTotal);
			this.FrameMultiFileRec.Controls.Add(this.TextMultiFileRecPerFile);
			this.FrameMultiFileRec.Controls.Add(this.LabelTotalRecordTime);
			this.FrameMultiFileRec.Controls.Add(this.LabelSingleFile);
			this.FrameMultiFileRec.Location = new System.Drawing.Point(8, 280);
			this.FrameMultiFileRec.Name = "FrameMultiFileRec";
			this.FrameMultiFileRec.Size = new System.Drawing.Size(219, 66);
			this.FrameMultiFileRec.TabIndex = 9;
			this.FrameMultiFileRec.TabStop = false;
			this.FrameMultiFileRec.Text = "Max. record time in hours:min";
			this.ToolTip1.SetToolTip(this.FrameMultiFileRec, "This lets you record a very long session to several song files in sequence, without loosing an instant of sound.");
			this.FrameMultiFileRec.Visible = false;
			
			// TextMultiFileRecTotal
			
			this.TextMultiFileRecTotal.Location = new System.Drawing.Point(129, 40);
			this.TextMultiFileRecTotal.Name = "TextMultiFileRecTotal";
			this.TextMultiFileRecTotal.Size = new System.Drawing.Size(82, 20);
			this.TextMultiFileRecTotal.TabIndex = 3;
			this.ToolTip1.SetToolTip(this.TextMultiFileRecTotal, "How long should the entire recording session last, in Hours:Minutes");
			this.TextMultiFileRecTotal.Leave += new System.EventHandler(TextMultiFileRecTotal_LostFocus);
			
			// TextMultiFileRecPerFile
			
			this.TextMultiFileRecPerFile.Location = new System.Drawing.Point(129, 16);
			this.TextMultiFileRecPerFile.Name = "TextMultiFileRecPerFile";
			this.TextMultiFileRecPerFile.Size = new System.Drawing.Size(82, 20);
			this.TextMultiFileRecPerFile.TabIndex = 1;
			this.ToolTip1.SetToolTip(this.TextMultiFileRecPerFile, "How long should each file be, in Hours:Minutes");
			this.TextMultiFileRecPerFile.Leave += new System.EventHandler(TextMultiFileRecPerFile_LostFocus);
			
			// LabelTotalRecordTime
			
			this.LabelTotalRecordTime.Location = new System.Drawing.Point(24, 40);
			this.LabelTotalRecordTime.Name = "LabelTotalRecordTime";
			this.LabelTotalRecordTime.Size = new System.Drawing.Size(98, 17);
			this.LabelTotalRecordTime.TabIndex = 2;
			this.LabelTotalRecordTime.Text = "Total record time";
			this.LabelTotalRecordTime.TextAlign = System.Drawing.ContentAlignment.TopRight;
			
			// LabelSingleFile
			
			this.LabelSingleFile.Location = new System.Drawing.Point(24, 20);
			this.LabelSingleFile.Name = "LabelSingleFile";
			this.LabelSingleFile.Size = new System.Drawing.Size(98, 17);
			this.LabelSingleFile.TabIndex = 0;
			this.LabelSingleFile.Text = "For a single file";
			this.LabelSingleFile.TextAlign = System.Drawing.ContentAlignment.TopRight;
			
			// CmdTestFullDuplex
			
			this.CmdTestFullDuplex.Location = new System.Drawing.Point(243, 21);
			this.CmdTestFullDuplex.Name = "CmdTestFullDuplex";
			this.CmdTestFullDuplex.Size = new System.Drawing.Size(219, 22);
			this.CmdTestFullDuplex.TabIndex = 10;
			this.CmdTestFullDuplex.Text = "Test for Full-Duplex Soundcard...";
			this.CmdTestFullDuplex.UseVisualStyleBackColor = true;
			this.CmdTestFullDuplex.Click += new System.EventHandler(this.CmdTestFullDuplex_Click);
			
			// CmdCreateAudioDiagnosticFile
			
			this.CmdCreateAudioDiagnosticFile.Location = new System.Drawing.Point(243, 45);
			this.CmdCreateAudioDiagnosticFile.Name = "CmdCreateAudioDiagnosticFile";
			this.CmdCreateAudioDiagnosticFile.Size = new System.Drawing.Size(219, 22);
			this.CmdCreateAudioDiagnosticFile.TabIndex = 11;
			this.CmdCreateAudioDiagnosticFile.Text = "Create Audio Diagnostic File...";
			this.CmdCreateAudioDiagnosticFile.UseVisualStyleBackColor = true;
			this.CmdCreateAudioDiagnosticFile.Click += new System.EventHandler(this.CmdCreateAudioDiagnosticFile_Click);
			
			// FrameVU
			
			this.FrameVU.Controls.Add(this.CheckVuRecPerTrack);
			this.FrameVU.Controls.Add(this.CheckVuMonitorAudioSrc);
			this.FrameVU.Controls.Add(this.CheckVuMonitorAudioEffects);
			this.FrameVU.Controls.Add(this.CheckVuPlayPerTrack);
			this.FrameVU.Controls.Add(this.CheckVuPlayMaster);
			this.FrameVU.Location = new System.Drawing.Point(243, 77);
			this.FrameVU.Name = "FrameVU";
			this.FrameVU.Size = new System.Drawing.Size(276, 147);
			this.FrameVU.TabIndex = 12;
			this.FrameVU.TabStop = false;
			this.FrameVU.Text = "VU Meters";
			
			// CheckVuRecPerTrack
			
			this.CheckVuRecPerTrack.Location = new System.Drawing.Point(8, 65);
			this.CheckVuRecPerTrack.Name = "CheckVuRecPerTrack";
			this.CheckVuRecPerTrack.Size = new System.Drawing.Size(228, 25);
			this.CheckVuRecPerTrack.TabIndex = 2;
			this.CheckVuRecPerTrack.Text = "Enable per-track recording VU meters";
			this.ToolTip1.SetToolTip(this.CheckVuRecPerTrack, "Turn the VU meter on whenever REC is pressed for an Audio track");
			this.CheckVuRecPerTrack.Click += new System.EventHandler(this.CheckVuRecPerTrack_Click);
			
			// CheckVuMonitorAudioSrc
			
			this.CheckVuMonitorAudioSrc.Location = new System.Drawing.Point(8, 89);
			this.CheckVuMonitorAudioSrc.Name = "CheckVuMonitorAudioSrc";
			this.CheckVuMonitorAudioSrc.Size = new System.Drawing.Size(252, 25);
			this.CheckVuMonitorAudioSrc.TabIndex = 3;
			this.CheckVuMonitorAudioSrc.Text = "Monitor audio sources when VU is pressed";
			this.ToolTip1.SetToolTip(this.CheckVuMonitorAudioSrc, "When VU is pressed, speakers play audio source (mic) for active track(s) ");
			this.CheckVuMonitorAudioSrc.Click += new System.EventHandler(this.CheckVuMonitorAudioSrc_Click);
			
			// CheckVuMonitorAudioEffects
			
			this.CheckVuMonitorAudioEffects.Location = new System.Drawing.Point(8, 113);
			this.CheckVuMonitorAudioEffects.Name = "CheckVuMonitorAudioEffects";
			this.CheckVuMonitorAudioEffects.Size = new System.Drawing.Size(252, 25);
			this.CheckVuMonitorAudioEffects.TabIndex = 4;
			this.CheckVuMonitorAudioEffects.Text = "Monitor audio Effects when VU is pressed";
			this.ToolTip1.SetToolTip(this.CheckVuMonitorAudioEffects, "When VU is pressed, speakers play audio source (mic) is played through enabled effects, Pan, etc.");
			this.CheckVuMonitorAudioEffects.Click += new System.EventHandler(this.CheckVuMonitorAudioEffects_Click);
			
			// CheckVuPlayPerTrack
			
			this.CheckVuPlayPerTrack.Location = new System.Drawing.Point(8, 40);
			this.CheckVuPlayPerTrack.Name = "CheckVuPlayPerTrack";
			this.CheckVuPlayPerTrack.Size = new System.Drawing.Size(228, 25);
			this.CheckVuPlayPerTrack.TabIndex = 1;
			this.CheckVuPlayPerTrack.Text = "Enable per-track playback VU meters";
			this.CheckVuPlayPerTrack.Click += new System.EventHandler(this.CheckVuPlayPerTrack_Click);
			
			// CheckVuPlayMaster
			
			this.CheckVuPlayMaster.Location = new System.Drawing.Point(8, 16);
			this.CheckVuPlayMaster.Name = "CheckVuPlayMaster";
			this.CheckVuPlayMaster.Size = new System.Drawing.Size(211, 25);
			this.CheckVuPlayMaster.TabIndex = 0;
			this.CheckVuPlayMaster.Text = "Enable master playback VU meter";
			this.ToolTip1.SetToolTip(this.CheckVuPlayMaster, "Causes Mixer screen to show Master playback VU meter if song has any Audio tracks");
			this.CheckVuPlayMaster.Click += new System.EventHandler(this.CheckVuPlayMaster_Click);
			
			// ClrLblGraphFg
			
			this.ClrLblGraphFg.Location = new System.Drawing.Point(266, 283);
			this.ClrLblGraphFg.Name = "ClrLblGraphFg";
			this.ClrLblGraphFg.Size = new System.Drawing.Size(179, 17);
			this.ClrLblGraphFg.TabIndex = 15;
			this.ClrLblGraphFg.Text = "Signal graph foreground color";
			
			// ClrPictGraphFg
			
			this.ClrPictGraphFg.Location = new System.Drawing.Point(248, 283);
			this.ClrPictGraphFg.Name = "ClrPictGraphFg";
			this.ClrPictGraphFg.Size = new System.Drawing.Size(14, 14);
			this.ClrPictGraphFg.TabIndex = 67;
			this.ClrPictGraphFg.TabStop = false;
			
			// ClrLblGraphBg
			
			this.ClrLblGraphBg.Location = new System.Drawing.Point(266, 307);
			this.ClrLblGraphBg.Name = "ClrLblGraphBg";
			this.ClrLblGraphBg.Size = new System.Drawing.Size(187, 17);
			this.ClrLblGraphBg.TabIndex = 16;
			this.ClrLblGraphBg.Text = "Signal graph background color";
			
			// ClrPictGraphBg
			
			this.ClrPictGraphBg.Location = new System.Drawing.Point(248, 307);
			this.ClrPictGraphBg.Name = "ClrPictGraphBg";
			this.ClrPictGraphBg.Size = new System.Drawing.Size(14, 14);
			this.ClrPictGraphBg.TabIndex = 68;
			this.ClrPictGraphBg.TabStop = false;
			
			// ClrLblGraphText
			
			this.ClrLblGraphText.Location = new System.Drawing.Point(266, 331);
			this.ClrLblGraphText.Name = "ClrLblGraphText";
			this.ClrLblGraphText.Size = new System.Drawing.Size(187, 17);
			this.ClrLblGraphText.TabIndex = 17;
			this.ClrLblGraphText.Text = "Signal graph text color";
			
			// ClrPictGraphText
			
			this.ClrPictGraphText.Location = new System.Drawing.Point(248, 331);
			this.ClrPictGraphText.Name = "ClrPictGraphText";
			this.ClrPictGraphText.Size = new System.Drawing.Size(14, 14);
			this.ClrPictGraphText.TabIndex = 84;
			this.ClrPictGraphText.TabStop = false;
			
			// FrameTicksPerQNote

			this.FrameTicksPerQNote.Controls.Add(this.label1);
			this.FrameTicksPerQNote.Controls.Add(this.TextTicksPerQNoteCur);
			this.FrameTicksPerQNote.Controls.Add(this.LabelTicksPerQNote);
			this.FrameTicksPerQNote.Controls.Add(this.TextTicksPerQNoteNew);
			this.FrameTicksPerQNote.Location = new System.Drawing.Point(245, 139);
			this.FrameTicksPerQNote.Name = "FrameTicksPerQNote";
			this.FrameTicksPerQNote.Size = new System.Drawing.Size(274, 72);
			this.FrameTicksPerQNote.TabIndex = 30;
			this.FrameTicksPerQNote.TabStop = false;
			this.FrameTicksPerQNote.Text = "MIDI Ticks per quarter note";
			
			// LabelTicksPerQNote
			
			this.LabelTicksPerQNote.Location = new System.Drawing.Point(6, 16);
			this.LabelTicksPerQNote.Name = "LabelTicksPerQNote";
			this.LabelTicksPerQNote.Size = new System.Drawing.Size(191, 20);
			this.LabelTicksPerQNote.TabIndex = 21;
			this.LabelTicksPerQNote.Text = "For song created by File / New menu";
			this.LabelTicksPerQNote.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			
			// TextTicksPerQNoteNew
			
			this.TextTicksPerQNoteNew.Location = new System.Drawing.Point(203, 16);
			this.TextTicksPerQNoteNew.Name = "TextTicksPerQNoteNew";
			this.TextTicksPerQNoteNew.Size = new System.Drawing.Size(58, 20);
			this.TextTicksPerQNoteNew.TabIndex = 22;
			this.ToolTip1.SetToolTip(this.TextTicksPerQNoteNew, "This value is used when creating new MIDI songs.  960 is the default.");
			this.TextTicksPerQNoteNew.Leave += new System.EventHandler(TextTicksPerQNoteNew_LostFocus);
			
			// label1
			
			this.label1.Location = new System.Drawing.Point(6, 42);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(191, 18);
			this.label1.TabIndex = 23;
			this.label1.Text = "For currently loaded song";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			
			// TextTicksPerQNoteCur
			
			this.TextTicksPerQNoteCur.Location = new System.Drawing.Point(203, 42);
			this.TextTicksPerQNoteCur.Name = "TextTicksPerQNoteCur";
			this.TextTicksPerQNoteCur.Size = new System.Drawing.Size(58, 20);
			this.TextTicksPerQNoteCur.TabIndex = 24;
			this.TextTicksPerQNoteCur.ReadOnly = true;
			this.ToolTip1.SetToolTip(this.TextTicksPerQNoteCur, "Current song was created with this value. Use File / Merge to change it.");
			
			// ComboRecMidi
			
			this.ComboRecMidi.Location = new System.Drawing.Point(245, 217);
			this.ComboRecMidi.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboRecMidi.Items.AddRange(new object[] {
			"Only record events from the active track\'s channel",
			"Record events from all channels to the active track",
			"Record each channel to its own track"});
			this.ComboRecMidi.Name = "ComboRecMidi";
			this.ComboRecMidi.Size = new System.Drawing.Size(280, 21);
			this.ComboRecMidi.TabIndex = 24;
			this.ComboRecMidi.SelectedIndexChanged += new System.EventHandler(this.ComboRecMidi_SelectedIndexChanged);
			
			// LabelActionMidi
			
			this.LabelActionMidi.Location = new System.Drawing.Point(6, 261);
			this.LabelActionMidi.Name = "LabelActionMidi";
			this.LabelActionMidi.Size = new System.Drawing.Size(228, 17);
			this.LabelActionMidi.TabIndex = 25;
			this.LabelActionMidi.Text = "Anvil Studio action to cause by MIDI Event";
			
			// ComboActionMidi
			
			this.ComboActionMidi.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboActionMidi.Location = new System.Drawing.Point(16, 279);
			this.ComboActionMidi.Name = "ComboActionMidi";
			this.ComboActionMidi.Size = new System.Drawing.Size(215, 21);
			this.ComboActionMidi.TabIndex = 26;
			this.ComboActionMidi.SelectedIndexChanged += new System.EventHandler(this.ComboActionMidi_SelectedIndexChanged);
			
			// MidiEventLabel1
			
			this.MidiEventLabel1.Location = new System.Drawing.Point(242, 261);
			this.MidiEventLabel1.Name = "MidiEventLabel1";
			this.MidiEventLabel1.Size = new System.Drawing.Size(228, 17);
			this.MidiEventLabel1.TabIndex = 27;
			this.MidiEventLabel1.Text = "MIDI Event that should trigger the action";
			
			// MidiEventLabel2
			
			this.MidiEventLabel2.BackColor = System.Drawing.SystemColors.HighlightText;
			this.MidiEventLabel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.MidiEventLabel2.Location = new System.Drawing.Point(256, 279);
			this.MidiEventLabel2.Name = "MidiEventLabel2";
			this.MidiEventLabel2.Size = new System.Drawing.Size(147, 17);
			this.MidiEventLabel2.TabIndex = 28;
			this.ToolTip1.SetToolTip(this.MidiEventLabel2, "MIDI Event that triggers this action. Set it by pressing a MIDI note or button. Set it to <none> by clicking this field");
			this.MidiEventLabel2.Click += new System.EventHandler(this.MidiEventLabel2_Click);
			
			// CheckOnTriggers

			this.CheckOnTriggers.Location = new System.Drawing.Point(413, 277);
			this.CheckOnTriggers.Name = "CheckOnTriggers";
			this.CheckOnTriggers.Size = new System.Drawing.Size(114, 17);
			this.CheckOnTriggers.TabIndex = 29;
			this.CheckOnTriggers.Text = "On starts, Off stops";
			this.ToolTip1.SetToolTip(this.CheckOnTriggers, "E.g. when checked, press sustain pedal to starts recording, releasing it to stop.");
			this.CheckOnTriggers.Visible = false;
			this.CheckOnTriggers.Click += new System.EventHandler(this.CheckOnTriggers_Click);
			
			// CheckRecNoRests
			
			this.CheckRecNoRests.Location = new System.Drawing.Point(245, 20);
			this.CheckRecNoRests.Name = "CheckRecNoRests";
			this.CheckRecNoRests.Size = new System.Drawing.Size(211, 25);
			this.CheckRecNoRests.TabIndex = 15;
			this.CheckRecNoRests.Text = "Record no rests";
			this.ToolTip1.SetToolTip(this.CheckRecNoRests, "Causes each recorded note to last until the next note is played");
			this.CheckRecNoRests.Click += new System.EventHandler(this.CheckRecNoRests_Click);
			
			// CheckStopSendsAllNotesOff

			this.CheckStopSendsAllNotesOff.Location = new System.Drawing.Point(8, 70);
			this.CheckStopSendsAllNotesOff.Name = "CheckStopSendsAllNotesOff";
			this.CheckStopSendsAllNotesOff.Size = new System.Drawing.Size(220, 25);
			this.CheckStopSendsAllNotesOff.TabIndex = 13;
			this.CheckStopSendsAllNotesOff.Text = "Stop button sends AllNotesOff event";
			this.ToolTip1.SetToolTip(this.CheckStopSendsAllNotesOff, "Needs to be set for some older synthesizers if they don\'t become silent when song is stopped.");
			this.CheckStopSendsAllNotesOff.Click += new System.EventHandler(this.CheckStopSendsAllNotesOff_Click);
			
			// CheckRecAndPlaySysex
			
			this.CheckRecAndPlaySysex.Location = new System.Drawing.Point(245, 45);
			this.CheckRecAndPlaySysex.Name = "CheckRecAndPlaySysex";
			this.CheckRecAndPlaySysex.Size = new System.Drawing.Size(255, 25);
			this.CheckRecAndPlaySysex.TabIndex = 16;
			this.CheckRecAndPlaySysex.Text = "Record and Play SysEx MIDI Events";
			this.ToolTip1.SetToolTip(this.CheckRecAndPlaySysex, "Causes System Exclusive MIDI events to be recorded to tracks and sent to MIDI devices when song is played.");
			this.CheckRecAndPlaySysex.Click += new System.EventHandler(this.CheckRecAndPlaySysex_Click);
			
			// CheckRecProgChg
			
			this.CheckRecProgChg.Location = new System.Drawing.Point(245, 70);
			this.CheckRecProgChg.Name = "CheckRecProgChg";
			this.CheckRecProgChg.Size = new System.Drawing.Size(210, 25);
			this.CheckRecProgChg.TabIndex = 17;
			this.CheckRecProgChg.Text = "Record Program Change Events";
			this.ToolTip1.SetToolTip(this.CheckRecProgChg, "Program Change MIDI events to be recorded to tracks");
			this.CheckRecProgChg.Click += new System.EventHandler(this.CheckRecProgChg_Click);
			
			// CheckCloseMidiOutWhenNotInUse

			this.CheckCloseMidiOutWhenNotInUse.Location = new System.Drawing.Point(8, 20);
			this.CheckCloseMidiOutWhenNotInUse.Name = "CheckCloseMidiOutWhenNotInUse";
			this.CheckCloseMidiOutWhenNotInUse.Size = new System.Drawing.Size(187, 25);
			this.CheckCloseMidiOutWhenNotInUse.TabIndex = 11;
			this.CheckCloseMidiOutWhenNotInUse.Text = "Close MIDI Out when not in use";
			this.ToolTip1.SetToolTip(this.CheckCloseMidiOutWhenNotInUse, "Let\'s other programs use the MIDI Out to play MIDI music while Anvil Studio is not using it, but may cause clicks or short sounds in Compose mode.");
			this.CheckCloseMidiOutWhenNotInUse.Click += new System.EventHandler(this.CheckCloseMidiOutWhenNotInUse_Click);
			
			// CheckSoundFont
			
			this.CheckSoundFont.Location = new System.Drawing.Point(8, 45);
			this.CheckSoundFont.Name = "CheckSoundFont";
			this.CheckSoundFont.Size = new System.Drawing.Size(211, 25);
			this.CheckSoundFont.TabIndex = 12;
			this.CheckSoundFont.Text = "Enable SoundFont support";
			this.ToolTip1.SetToolTip(this.CheckSoundFont, "Enables SoundFont support (only useful if your sound card supports it).");
			this.CheckSoundFont.Click += new System.EventHandler(this.CheckSoundFont_Click);
			
			// LabelVolNewNote
			
			this.LabelVolNewNote.Location = new System.Drawing.Point(8, 139);
			this.LabelVolNewNote.Name = "LabelVolNewNote";
			this.LabelVolNewNote.Size = new System.Drawing.Size(147, 17);
			this.LabelVolNewNote.TabIndex = 21;
			this.LabelVolNewNote.Text = "Default volume for new notes";
			
			// TextVolNoteDefault
			
			this.TextVolNoteDefault.Location = new System.Drawing.Point(160, 139);
			this.TextVolNoteDefault.Name = "TextVolNoteDefault";
			this.TextVolNoteDefault.Size = new System.Drawing.Size(58, 20);
			this.TextVolNoteDefault.TabIndex = 22;
			this.ToolTip1.SetToolTip(this.TextVolNoteDefault, "Range is from 0 (silent) to 127 (full volume)");
			this.TextVolNoteDefault.Leave += new System.EventHandler(TextVolNoteDefault_LostFocus);

			// CmdMidiSync
			
			this.CmdMidiSync.Location = new System.Drawing.Point(8, 214);
			this.CmdMidiSync.Name = "CmdMidiSync";
			this.CmdMidiSync.Size = new System.Drawing.Size(213, 25);
			this.CmdMidiSync.TabIndex = 23;
			this.CmdMidiSync.Text = "MIDI Master / Slave Sync properties...";
			this.CmdMidiSync.UseVisualStyleBackColor = true;
			this.CmdMidiSync.Click += new System.EventHandler(this.CmdMidiSync_Click);
			
			// ClrLblStaffBg
			
			this.ClrLblStaffBg.Location = new System.Drawing.Point(25, 21);
			this.ClrLblStaffBg.Name = "ClrLblStaffBg";
			this.ClrLblStaffBg.Size = new System.Drawing.Size(187, 17);
			this.ClrLblStaffBg.TabIndex = 0;
			this.ClrLblStaffBg.Text = "Staff Composer background color";
			
			// ClrPictStaffBg
			
			this.ClrPictStaffBg.Location = new System.Drawing.Point(8, 21);
			this.ClrPictStaffBg.Name = "ClrPictStaffBg";
			this.ClrPictStaffBg.Size = new System.Drawing.Size(14, 14);
			this.ClrPictStaffBg.TabIndex = 54;
			this.ClrPictStaffBg.TabStop = false;
			
			// CheckDoReMi
			
			this.CheckDoReMi.Location = new System.Drawing.Point(8, 41);
			this.CheckDoReMi.Name = "CheckDoReMi";
			this.CheckDoReMi.Size = new System.Drawing.Size(292, 25);
			this.CheckDoReMi.TabIndex = 1;
			this.CheckDoReMi.Text = "Use DO, RE, MI, ... instead of C, D, E for note names";
			this.CheckDoReMi.Click += new System.EventHandler(this.CheckDoReMi_Click);
			
			// CheckPlaySwipe
			
			this.CheckPlaySwipe.Location = new System.Drawing.Point(8, 72);
			this.CheckPlaySwipe.Name = "CheckPlaySwipe";
			this.CheckPlaySwipe.Size = new System.Drawing.Size(236, 25);
			this.CheckPlaySwipe.TabIndex = 2;
			this.CheckPlaySwipe.Text = "Play notes when mouse moves over staff";
			this.ToolTip1.SetToolTip(this.CheckPlaySwipe, "Affects Compose and Mixer screens.");
			this.CheckPlaySwipe.Click += new System.EventHandler(this.CheckPlaySwipe_Click);
			
			// CheckAutoTie
			
			this.CheckAutoTie.Location = new System.Drawing.Point(8, 103);
			this.CheckAutoTie.Name = "CheckAutoTie";
			this.CheckAutoTie.Size = new System.Drawing.Size(240, 25);
			this.CheckAutoTie.TabIndex = 55;
			this.CheckAutoTie.Text = "Automatically generate tied notes";
			this.CheckAutoTie.CheckedChanged += new System.EventHandler(this.CheckAutoTie_CheckedChanged);
			
			// CheckShowDottedRests
			
			this.CheckShowDottedRests.Location = new System.Drawing.Point(8, 134);
			this.CheckShowDottedRests.Name = "CheckShowDottedRests";
			this.CheckShowDottedRests.Size = new System.Drawing.Size(195, 25);
			this.CheckShowDottedRests.TabIndex = 3;
			this.CheckShowDottedRests.Text = "Show Dotted Rests";
			this.CheckShowDottedRests.Click += new System.EventHandler(this.CheckShowDottedRests_Click);
			
			// CheckEnableBeams
			
			this.CheckEnableBeams.Location = new System.Drawing.Point(8, 165);
			this.CheckEnableBeams.Name = "CheckEnableBeams";
			this.CheckEnableBeams.Size = new System.Drawing.Size(211, 25);
			this.CheckEnableBeams.TabIndex = 4;
			this.CheckEnableBeams.Text = "Enable Beam lines";
			this.ToolTip1.SetToolTip(this.CheckEnableBeams, "Causes notes to be drawn with Beams");
			this.CheckEnableBeams.Click += new System.EventHandler(this.CheckEnableBeams_Click);
			
			// CheckAntiAlias
			
			this.CheckAntiAlias.Location = new System.Drawing.Point(8, 196);
			this.CheckAntiAlias.Name = "CheckAntiAlias";
			this.CheckAntiAlias.Size = new System.Drawing.Size(211, 25);
			this.CheckAntiAlias.TabIndex = 55;
			this.CheckAntiAlias.Text = "Smooth jagged lines";
			this.ToolTip1.SetToolTip(this.CheckAntiAlias, "Staff lines are smoother. Can be slower and cause some blacks to appear gray.");
			this.CheckAntiAlias.CheckedChanged += new System.EventHandler(this.CheckAntiAlias_CheckedChanged);
			
			// CheckClickToInsertNote
			
			this.CheckClickToInsertNote.Location = new System.Drawing.Point(8, 227);
			this.CheckClickToInsertNote.Name = "CheckClickToInsertNote";
			this.CheckClickToInsertNote.Size = new System.Drawing.Size(240, 25);
			this.CheckClickToInsertNote.TabIndex = 55;
			this.CheckClickToInsertNote.Text = "In grid mode, click on staff to insert a note";
			this.ToolTip1.SetToolTip(this.CheckClickToInsertNote, "When not checked, clicking the staff moves the insertion point.");
			this.CheckClickToInsertNote.CheckedChanged += new System.EventHandler(this.CheckClickToInsertNote_CheckedChanged);

			// Options
			
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(855, 395);
			this.ControlBox = false;
			this.Controls.Add(this.ts);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Options";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			
			this.ts.ResumeLayout(false);
			this.tsGeneral.ResumeLayout(false);
			this.tsGeneral.PerformLayout();
			
			((System.ComponentModel.ISupportInitialize)(this.ClrPictAsBg)).EndInit();
			this.FrameShortcutKeys.ResumeLayout(false);
			this.FrameTemplate.ResumeLayout(false);
			this.FrameTemplate.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.ClrPictPianoRoll)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ClrPictAutoFg)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ClrPictAutoBg)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ClrPictActiveTrkBg)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ClrPictInactiveTrkBg)).EndInit();
			this.FrameSaveFolder.ResumeLayout(false);
			this.FrameSaveFolder.PerformLayout();
			this.tsAudio.ResumeLayout(false);
			this.tsAudio.PerformLayout();
			this.FrameAudioBufs.ResumeLayout(false);
			this.FrameAudioBufs.PerformLayout();
			this.FrameMultiFileRec.ResumeLayout(false);
			this.FrameMultiFileRec.PerformLayout();
			this.FrameVU.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ClrPictGraphFg)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ClrPictGraphBg)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ClrPictGraphText)).EndInit();
			this.tsMidi.ResumeLayout(false);
			this.tsMidi.PerformLayout();
			this.tsStaff.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ClrPictStaffBg)).EndInit();
			this.FrameTicksPerQNote.ResumeLayout(false);
			this.FrameTicksPerQNote.PerformLayout();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		public asUiCtrls.Slider SliderAudioBuffersIn;
		public asUiCtrls.Slider SliderAudioBuffersOut;

		private System.Windows.Forms.CheckBox CheckReloadSongOnStartup;
		private System.Windows.Forms.CheckBox CheckForNewVersionAtStartup;
		private System.Windows.Forms.CheckBox CheckHelp;
		private System.Windows.Forms.CheckBox CheckCreateLogFile;
		private System.Windows.Forms.CheckBox CheckEnableBeeps;
		private System.Windows.Forms.CheckBox CheckVol127;
		private System.Windows.Forms.CheckBox CheckEnableDuplex;
		private System.Windows.Forms.CheckBox CheckTrkNotes;
		private System.Windows.Forms.CheckBox CheckDelayRecording;
		private System.Windows.Forms.CheckBox CheckSaveWhereLastLoadedSaved;

		private System.Windows.Forms.TabControl ts;
		private System.Windows.Forms.TabPage tsGeneral;
		private System.Windows.Forms.TabPage tsAudio;
		private System.Windows.Forms.TabPage tsMidi;
		private System.Windows.Forms.TabPage tsStaff;
		
		private UiFrame1 FrameSaveFolder;
		private System.Windows.Forms.Label ClrLblAsBg;
		private System.Windows.Forms.PictureBox ClrPictAsBg;
		private System.Windows.Forms.TextBox TextMultiFileRecTotal;
		private System.Windows.Forms.TextBox TextMultiFileRecPerFile;
		private System.Windows.Forms.Label LabelTotalRecordTime;
		private System.Windows.Forms.Label LabelSingleFile;
		private UiFrame1 FrameVU;
		private System.Windows.Forms.CheckBox CheckVuRecPerTrack;
		private System.Windows.Forms.CheckBox CheckVuMonitorAudioSrc;
		private System.Windows.Forms.CheckBox CheckVuMonitorAudioEffects;
		private System.Windows.Forms.CheckBox CheckVuPlayPerTrack;
		private System.Windows.Forms.CheckBox CheckVuPlayMaster;
		private UiFrame1 FrameMultiFileRec;
		private System.Windows.Forms.ComboBox ComboMultiFileRec;
		private System.Windows.Forms.Label LabelMlMixer;
		private System.Windows.Forms.ComboBox ComboMlMixer;
		private System.Windows.Forms.Label LabelSamplsPerBuf;
		private System.Windows.Forms.Label LabelActionMidi;
		private System.Windows.Forms.TextBox TextSamplesPerBuf;
		private System.Windows.Forms.Button CmdBrowseSaveFolder;
		private System.Windows.Forms.CheckBox CheckLimitRecordTime;
		private UiFrame1 FrameAudioBufs;
		private System.Windows.Forms.Label LabelAudioBufsOut;
		private System.Windows.Forms.Label LabelAudioBufsIn;
		private System.Windows.Forms.TextBox TextTmp;
		private System.Windows.Forms.CheckBox CheckFloatingPointMixing;
		private System.Windows.Forms.CheckBox CheckEnableRewire;
		private UiFrame1 FrameTemplate;
		private System.Windows.Forms.CheckBox CheckNoTemplate;
		private System.Windows.Forms.TextBox TextPathTemplate;
		private System.Windows.Forms.Button CmdBrowseTemplate;
		private System.Windows.Forms.ComboBox ComboDefaultAudio;
		private System.Windows.Forms.Button CmdAudioSubsystem;
		private System.Windows.Forms.Button CmdTestFullDuplex;
		private System.Windows.Forms.TextBox TextDefaultFolder;
		private System.Windows.Forms.Label LabelUndoLevels;
		private System.Windows.Forms.TextBox TextUndoCount;
		private System.Windows.Forms.Button CmdCreateAudioDiagnosticFile;
		private System.Windows.Forms.Button CmdResetSettings;
		private System.Windows.Forms.Button CmdUninstallAcc;
		private System.Windows.Forms.CheckBox CheckCloseMidiOutWhenNotInUse;
		private System.Windows.Forms.CheckBox CheckDoReMi;
		private System.Windows.Forms.Button CmdMidiSync;
		private System.Windows.Forms.CheckBox CheckAutoTie;
		private System.Windows.Forms.Label LabelVolNewNote;
		private System.Windows.Forms.TextBox TextVolNoteDefault;
		private System.Windows.Forms.CheckBox CheckSoundFont;
		private System.Windows.Forms.CheckBox CheckEnableBeams;
		private System.Windows.Forms.Button CmdMoreShortcuts;
		private System.Windows.Forms.ComboBox ComboKey;
		private System.Windows.Forms.CheckBox CheckStopSendsAllNotesOff;
		private UiFrame1 FrameShortcutKeys;
		private System.Windows.Forms.ComboBox ComboActionKybd;
		private System.Windows.Forms.CheckBox CheckRecAndPlaySysex;
		private System.Windows.Forms.CheckBox CheckRecNoRests;
		private System.Windows.Forms.CheckBox CheckRecProgChg;
		private System.Windows.Forms.CheckBox CheckPlaySwipe;
		private System.Windows.Forms.CheckBox CheckAntiAlias;
		private System.Windows.Forms.CheckBox CheckClickToInsertNote;
		private System.Windows.Forms.Button CmdFont;
		private System.Windows.Forms.Button CmdMidFilePlayer;
		private System.Windows.Forms.CheckBox CheckShowDottedRests;
		private System.Windows.Forms.ComboBox ComboActionMidi;
		private System.Windows.Forms.Label MidiEventLabel1;
		private System.Windows.Forms.Label MidiEventLabel2;
		private System.Windows.Forms.ComboBox ComboRecMidi;
		private System.Windows.Forms.CheckBox CheckOnTriggers;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox TextTicksPerQNoteNew;
		private System.Windows.Forms.Label LabelTicksPerQNote;
		private System.Windows.Forms.TextBox TextTicksPerQNoteCur;
		private UiFrame1 FrameTicksPerQNote;
		
		private System.Windows.Forms.Label ClrLblGraphFg;
		private System.Windows.Forms.Label ClrLblGraphBg;
		private System.Windows.Forms.Label ClrLblStaffBg;
		private System.Windows.Forms.Label ClrLblPianoRoll;
		private System.Windows.Forms.Label ClrLblGraphText;
		private System.Windows.Forms.Label ClrLblAutoFg;
		private System.Windows.Forms.Label ClrLblAutoBg;
		private System.Windows.Forms.Label ClrLblBgInactiveTrk;
		private System.Windows.Forms.Label ClrLblBgActiveTrk;
		private System.Windows.Forms.PictureBox ClrPictGraphFg;
		private System.Windows.Forms.PictureBox ClrPictGraphBg;
		private System.Windows.Forms.PictureBox ClrPictStaffBg;
		private System.Windows.Forms.PictureBox ClrPictPianoRoll;
		private System.Windows.Forms.PictureBox ClrPictGraphText;
		private System.Windows.Forms.PictureBox ClrPictAutoFg;
		private System.Windows.Forms.PictureBox ClrPictAutoBg;
		private System.Windows.Forms.PictureBox ClrPictActiveTrkBg;
		private System.Windows.Forms.PictureBox ClrPictInactiveTrkBg;
		
		private System.Windows.Forms.Label[] m_rgClrLbl=null;
		private System.Windows.Forms.PictureBox[] m_rgClrPict=null;

		private int[] m_rgEvIgnore=null;
		private bool m_fIgnoreEvents;
		private int m_cEvIgnore=0;

	}
}
