using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.VisualC;
using System.Runtime.InteropServices;

using AsBase;
using AsNative;
using asUiCtrls;
using IAddins2;

namespace astudio
{
	public partial class Core:
		IAddins.IAsEditForm,
		AsNative.IAsNativeEventHandler
	{
		/// <summary>
		/// Builds and wires every control; layout is suspended until all are added, and the picture
		/// boxes finish initialization before layout resumes.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.CheckRecordMonitor = new System.Windows.Forms.CheckBox();
			this.SliderVolMaster = new asUiCtrls.Slider();
			this.SliderVolSynth = new asUiCtrls.Slider();
			this.SliderVolAudioOut = new asUiCtrls.Slider();
			this.SliderVolAudioMix = new asUiCtrls.Slider();
			this.CheckAutoScale = new System.Windows.Forms.CheckBox();
			this.ComboAutomation = new System.Windows.Forms.ComboBox();
			this.CmdStartRewireSlaveApps = new System.Windows.Forms.Button();
			this.CmdAudioOut = new System.Windows.Forms.Button();
			this.AudioInSrc = new System.Windows.Forms.Button();
			this.CheckAutoMixVol = new System.Windows.Forms.CheckBox();
			this.Progress = new System.Windows.Forms.PictureBox();
			this.SliderSensitivity = new asUiCtrls.Slider();
			this.TapeBtn_SkipSong = new System.Windows.Forms.Button();
			this.TapeBtn_Rec = new System.Windows.Forms.Button();
			this.TapeBtn_Vu = new System.Windows.Forms.Button();
			this.TapeBtn_Play = new System.Windows.Forms.Button();
			this.TapeBtn_Stop = new System.Windows.Forms.Button();
			this.TapeBtn_Rew = new System.Windows.Forms.Button();
			this.PictVuMaster = new System.Windows.Forms.PictureBox();
			this.CmdEditTrack = new System.Windows.Forms.Button();
			this.PosScroll = new System.Windows.Forms.HScrollBar();
			this.CmdStep = new System.Windows.Forms.Button();
			this.AudioOutSrc = new System.Windows.Forms.Button();
			this.TextTmp = new System.Windows.Forms.TextBox();
			this.ProgressLabel = new System.Windows.Forms.Label();
			this.Status = new System.Windows.Forms.Label();
			this.CmdPosText = new System.Windows.Forms.Button();
			this.CmdMousePosText = new System.Windows.Forms.Button();
			this.LabelMousePosText = new System.Windows.Forms.Label();
			this.LabelPosText = new System.Windows.Forms.Label();
			this.LabelPosStartEnd = new System.Windows.Forms.Label();
			this.CmdDur = new System.Windows.Forms.Button();
			this.LabelDur = new System.Windows.Forms.Label();
			this.CueLabel = new System.Windows.Forms.Label();
			this.NewCue = new System.Windows.Forms.Button();
			this.DeleteCue = new System.Windows.Forms.Button();
			this.ComboCueList = new System.Windows.Forms.ComboBox();
			this.ComboTrack = new System.Windows.Forms.ComboBox();
			this.ComboListBox = new System.Windows.Forms.ComboBox();
			this.MixrScroll = new System.Windows.Forms.VScrollBar();
			this.MixrPict = new System.Windows.Forms.PictureBox();
			this.SliderTmp = new asUiCtrls.Slider();
			this.SliderRecordMonitor = new asUiCtrls.Slider();
			this.HintLoopEdit = new System.Windows.Forms.TextBox();
			this.CmdExitLoopEdit = new System.Windows.Forms.Button();
			this.LabelQuality = new System.Windows.Forms.Label();
			this.LabelBigPos = new System.Windows.Forms.Label();
			this.LabelFreeDisk1 = new System.Windows.Forms.Label();
			this.LabelFreeDisk2 = new System.Windows.Forms.Label();
			this.LabelRamUsage1 = new System.Windows.Forms.Label();
			this.LabelRamUsage2 = new System.Windows.Forms.Label();
			this.LabelCpu1 = new System.Windows.Forms.Label();
			this.LabelCpu2 = new System.Windows.Forms.Label();
			this.LabelVolMaster = new System.Windows.Forms.Label();
			this.LabelVolAudioOut = new System.Windows.Forms.Label();
			this.LabelVolSynth = new System.Windows.Forms.Label();
			this.TrackLabel = new System.Windows.Forms.Label();
			this.PictToolbar = new System.Windows.Forms.PictureBox();
			this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.Progress)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.PictVuMaster)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.MixrPict)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.PictToolbar)).BeginInit();
			this.SuspendLayout();
			// 
			// CheckRecordMonitor
			// 
			this.CheckRecordMonitor.Location = new System.Drawing.Point(437, 127);
			this.CheckRecordMonitor.Name = "CheckRecordMonitor";
			this.CheckRecordMonitor.Size = new System.Drawing.Size(92, 17);
			this.CheckRecordMonitor.TabIndex = 21;
			this.CheckRecordMonitor.Text = "REC Monitor";
			this.ToolTip1.SetToolTip(this.CheckRecordMonitor, "Lets you hear audio tracks as they are being recorded");
			this.CheckRecordMonitor.UseVisualStyleBackColor = false;
			this.CheckRecordMonitor.Click += new System.EventHandler(this.CheckRecordMonitor_Click);
			// 
			// SliderVolMaster
			// 
			this.SliderVolMaster.AutoScale = false;
			this.SliderVolMaster.BorderColor = System.Drawing.Color.DarkGray;
			this.SliderVolMaster.Image = asUiCtrls.EnumExtPics.none;
			this.SliderVolMaster.Location = new System.Drawing.Point(318, 89);
			this.SliderVolMaster.Maximum = 100;
			this.SliderVolMaster.Minimum = 0;
			this.SliderVolMaster.Name = "SliderVolMaster";
			this.SliderVolMaster.Sensitivity = asUiCtrls.EnumSliderSensitivity.NORMAL;
			this.SliderVolMaster.Size = new System.Drawing.Size(106, 14);
			this.SliderVolMaster.Style = asUiCtrls.EnumSliderStyle.ARW_HORZ;
			this.SliderVolMaster.TabIndex = 16;
			this.ToolTip1.SetToolTip(this.SliderVolMaster, "Sound Card\'s master volume");
			this.SliderVolMaster.Value = 0;
			this.SliderVolMaster.Visible = false;
			this.SliderVolMaster.Scroll += new System.Windows.Forms.ScrollEventHandler(this.SliderVol_Scroll);
			this.SliderVolMaster.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SliderVol_MouseDown);
			this.SliderVolMaster.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SliderVol_MouseUp);
			// 
			// SliderVolSynth
			// 
			this.SliderVolSynth.AutoScale = false;
			this.SliderVolSynth.BorderColor = System.Drawing.Color.DarkGray;
			this.SliderVolSynth.Image = asUiCtrls.EnumExtPics.none;
			this.SliderVolSynth.Location = new System.Drawing.Point(318, 105);
			this.SliderVolSynth.Maximum = 100;
			this.SliderVolSynth.Minimum = 0;
			this.SliderVolSynth.Name = "SliderVolSynth";
			this.SliderVolSynth.Sensitivity = asUiCtrls.EnumSliderSensitivity.NORMAL;
			this.SliderVolSynth.Size = new System.Drawing.Size(106, 14);
			this.SliderVolSynth.Style = asUiCtrls.EnumSliderStyle.ARW_HORZ;
			this.SliderVolSynth.TabIndex = 17;
			this.ToolTip1.SetToolTip(this.SliderVolSynth, "Sound Card\'s Internal MIDI Synthesizer volume");
			this.SliderVolSynth.Value = 0;
			this.SliderVolSynth.Visible = false;
			this.SliderVolSynth.Scroll += new System.Windows.Forms.ScrollEventHandler(this.SliderVol_Scroll);
			this.SliderVolSynth.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SliderVol_MouseDown);
			this.SliderVolSynth.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SliderVol_MouseUp);
			// 
			// SliderVolAudioOut
			// 
			this.SliderVolAudioOut.AutoScale = false;
			this.SliderVolAudioOut.BorderColor = System.Drawing.Color.DarkGray;
			this.SliderVolAudioOut.Image = asUiCtrls.EnumExtPics.none;
			this.SliderVolAudioOut.Location = new System.Drawing.Point(318, 123);
			this.SliderVolAudioOut.Maximum = 100;
			this.SliderVolAudioOut.Minimum = 0;
			this.SliderVolAudioOut.Name = "SliderVolAudioOut";
			this.SliderVolAudioOut.Sensitivity = asUiCtrls.EnumSliderSensitivity.NORMAL;
			this.SliderVolAudioOut.Size = new System.Drawing.Size(106, 14);
			this.SliderVolAudioOut.Style = asUiCtrls.EnumSliderStyle.ARW_HORZ;
			this.SliderVolAudioOut.TabIndex = 18;
			this.ToolTip1.SetToolTip(this.SliderVolAudioOut, "Sound Card\'s audio volume");
			this.SliderVolAudioOut.Value = 0;
			this.SliderVolAudioOut.Visible = false;
			this.SliderVolAudioOut.Scroll += new System.Windows.Forms.ScrollEventHandler(this.SliderVol_Scroll);
			this.SliderVolAudioOut.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SliderVol_MouseDown);
			this.SliderVolAudioOut.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SliderVol_MouseUp);
			// 
			// SliderVolAudioMix
			// 
			this.SliderVolAudioMix.AutoScale = false;
			this.SliderVolAudioMix.BorderColor = System.Drawing.Color.DarkGray;
			this.SliderVolAudioMix.Image = asUiCtrls.EnumExtPics.none;
			this.SliderVolAudioMix.Location = new System.Drawing.Point(529, 105);
			this.SliderVolAudioMix.Maximum = 100;
			this.SliderVolAudioMix.Minimum = 0;
			this.SliderVolAudioMix.Name = "SliderVolAudioMix";
			this.SliderVolAudioMix.Sensitivity = asUiCtrls.EnumSliderSensitivity.NORMAL;
			this.SliderVolAudioMix.Size = new System.Drawing.Size(109, 14);
			this.SliderVolAudioMix.Style = asUiCtrls.EnumSliderStyle.ARW_HORZ;
			this.SliderVolAudioMix.TabIndex = 22;
			this.ToolTip1.SetToolTip(this.SliderVolAudioMix, "Audio mix volume.  Set it lower to eliminate distortion.  Set it higher to increa" +
					"se the volume of all audio tracks.");
			this.SliderVolAudioMix.Value = 0;
			this.SliderVolAudioMix.Click += new System.EventHandler(this.SliderVolAudioMix_Click);
			this.SliderVolAudioMix.Scroll += new System.Windows.Forms.ScrollEventHandler(this.SliderVolAudioMix_Scroll);
			this.SliderVolAudioMix.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SliderVolAudioMix_MouseDown);
			this.SliderVolAudioMix.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SliderVolAudioMix_MouseUp);
			// 
			// CheckAutoScale
			// 
			this.CheckAutoScale.Location = new System.Drawing.Point(437, 227);
			this.CheckAutoScale.Name = "CheckAutoScale";
			this.CheckAutoScale.Size = new System.Drawing.Size(78, 17);
			this.CheckAutoScale.TabIndex = 8;
			this.CheckAutoScale.Text = "Auto Scale";
			this.ToolTip1.SetToolTip(this.CheckAutoScale, "When checked, audio signal is zoomed in so weak signals are visible");
			this.CheckAutoScale.Click += new System.EventHandler(this.CheckAutoScale_Click);
			// 
			// CmdStartRewireSlaveApps
			// 
			this.CmdStartRewireSlaveApps.BackColor = System.Drawing.Color.Cyan;
			this.CmdStartRewireSlaveApps.Location = new System.Drawing.Point(440, 57);
			this.CmdStartRewireSlaveApps.Name = "CmdStartRewireSlaveApps";
			this.CmdStartRewireSlaveApps.Size = new System.Drawing.Size(100, 23);
			this.CmdStartRewireSlaveApps.TabIndex = 15;
			this.CmdStartRewireSlaveApps.Text = "Start Rewire Apps";
			this.ToolTip1.SetToolTip(this.CmdStartRewireSlaveApps, "Press to start ReWire apps used by this song");
			this.CmdStartRewireSlaveApps.UseVisualStyleBackColor = false;
			this.CmdStartRewireSlaveApps.Visible = false;
			this.CmdStartRewireSlaveApps.Click += new System.EventHandler(this.CmdStartRewireSlaveApps_Click);
			// 
			// CmdAudioOut
			// 
			this.CmdAudioOut.Location = new System.Drawing.Point(4, 113);
			this.CmdAudioOut.Name = "CmdAudioOut";
			this.CmdAudioOut.Size = new System.Drawing.Size(70, 24);
			this.CmdAudioOut.TabIndex = 15;
			this.CmdAudioOut.Text = "Audio Out";
			this.CmdAudioOut.UseVisualStyleBackColor = true;
			this.CmdAudioOut.Click += new System.EventHandler(this.CmdAudioOut_Click);
			// 
			// CheckAutoMixVol
			// 
			this.CheckAutoMixVol.Location = new System.Drawing.Point(437, 92);
			this.CheckAutoMixVol.Name = "CheckAutoMixVol";
			this.CheckAutoMixVol.Size = new System.Drawing.Size(92, 17);
			this.CheckAutoMixVol.TabIndex = 19;
			this.CheckAutoMixVol.Text = "Auto Mix Vol";
			this.ToolTip1.SetToolTip(this.CheckAutoMixVol, "Set this for automatic audio volume control.  Clear it for more control over audi" +
					"o volume");
			this.CheckAutoMixVol.UseVisualStyleBackColor = false;
			this.CheckAutoMixVol.Click += new System.EventHandler(this.CheckAutoMixVol_Click);
			// 
			// Progress
			// 
			this.Progress.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Progress.Location = new System.Drawing.Point(4, 29);
			this.Progress.Name = "Progress";
			this.Progress.Size = new System.Drawing.Size(203, 12);
			this.Progress.TabIndex = 56;
			this.Progress.TabStop = false;
			this.Progress.Visible = false;
			// 
			// SliderSensitivity
			// 
			this.SliderSensitivity.Location = new System.Drawing.Point(177, 74);
			this.SliderSensitivity.Maximum = 2;
			this.SliderSensitivity.Minimum = 0;
			this.SliderSensitivity.Name = "SliderSensitivity";
			this.SliderSensitivity.Size = new System.Drawing.Size(30, 8);
			this.SliderSensitivity.TabIndex = 60;
			this.ToolTip1.SetToolTip(this.SliderSensitivity, "Step SliderSensitivity:  Controls how many notes are grouped into each step");
			this.SliderSensitivity.Value = 0;
			this.SliderSensitivity.AutoScale = false;
			this.SliderSensitivity.BorderColor = System.Drawing.Color.DarkGray;
			this.SliderSensitivity.Image = EnumExtPics.gear;
			this.SliderSensitivity.Sensitivity = EnumSliderSensitivity.NORMAL;
			this.SliderSensitivity.Style = EnumSliderStyle.ARW_HORZ;
			// 
			// TapeBtn_SkipSong
			// 
			this.TapeBtn_SkipSong.Location = new System.Drawing.Point(0, 0);
			this.TapeBtn_SkipSong.Name = "TapeBtn_SkipSong";
			this.TapeBtn_SkipSong.Size = new System.Drawing.Size(75, 23);
			this.TapeBtn_SkipSong.TabIndex = 75;
			this.ToolTip1.SetToolTip(this.TapeBtn_SkipSong, "Skip to next song in the playlist");
			// 
			// TapeBtn_Rec
			// 
			this.TapeBtn_Rec.Location = new System.Drawing.Point(0, 0);
			this.TapeBtn_Rec.Name = "TapeBtn_Rec";
			this.TapeBtn_Rec.Size = new System.Drawing.Size(75, 23);
			this.TapeBtn_Rec.TabIndex = 76;
			this.ToolTip1.SetToolTip(this.TapeBtn_Rec, "Record all tracks that are record-enabled (red check)");
			// 
			// TapeBtn_Vu
			// 
			this.TapeBtn_Vu.Location = new System.Drawing.Point(0, 0);
			this.TapeBtn_Vu.Name = "TapeBtn_Vu";
			this.TapeBtn_Vu.Size = new System.Drawing.Size(75, 23);
			this.TapeBtn_Vu.TabIndex = 77;
			this.ToolTip1.SetToolTip(this.TapeBtn_Vu, "Mic test: Show Recording Level / VU Meter");
			// 
			// TapeBtn_Play
			// 
			this.TapeBtn_Play.Location = new System.Drawing.Point(0, 0);
			this.TapeBtn_Play.Name = "TapeBtn_Play";
			this.TapeBtn_Play.Size = new System.Drawing.Size(75, 23);
			this.TapeBtn_Play.TabIndex = 78;
			this.ToolTip1.SetToolTip(this.TapeBtn_Play, "Play all enabled tracks (on or solo. Not mute)");
			// 
			// TapeBtn_Stop
			// 
			this.TapeBtn_Stop.Location = new System.Drawing.Point(0, 0);
			this.TapeBtn_Stop.Name = "TapeBtn_Stop";
			this.TapeBtn_Stop.Size = new System.Drawing.Size(75, 23);
			this.TapeBtn_Stop.TabIndex = 79;
			this.ToolTip1.SetToolTip(this.TapeBtn_Stop, "Stop");
			// 
			// TapeBtn_Rew
			// 
			this.TapeBtn_Rew.Location = new System.Drawing.Point(0, 0);
			this.TapeBtn_Rew.Name = "TapeBtn_Rew";
			this.TapeBtn_Rew.Size = new System.Drawing.Size(75, 23);
			this.TapeBtn_Rew.TabIndex = 80;
			this.ToolTip1.SetToolTip(this.TapeBtn_Rew, "Rewind to start of song");
			// 
			// PictVuMaster
			// 
			this.PictVuMaster.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.PictVuMaster.Location = new System.Drawing.Point(4, 138);
			this.PictVuMaster.Name = "PictVuMaster";
			this.PictVuMaster.Size = new System.Drawing.Size(200, 20);
			this.PictVuMaster.TabIndex = 81;
			this.PictVuMaster.TabStop = false;
			this.PictVuMaster.Visible = false;
			// 
			// CmdEditTrack
			// 
			this.CmdEditTrack.Location = new System.Drawing.Point(4, 96);
			this.CmdEditTrack.Name = "CmdEditTrack";
			this.CmdEditTrack.Size = new System.Drawing.Size(70, 24);
			this.CmdEditTrack.TabIndex = 12;
			this.CmdEditTrack.Text = "Edit track";
			this.ToolTip1.SetToolTip(this.CmdEditTrack, "Edit the contents of the active track");
			this.CmdEditTrack.UseVisualStyleBackColor = true;
			this.CmdEditTrack.Visible = false;
			this.CmdEditTrack.Click += new System.EventHandler(this.CmdEditTrack_Click);
			// 
			// PosScroll
			// 
			this.PosScroll.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.PosScroll.LargeChange = 1;
			this.PosScroll.Location = new System.Drawing.Point(4, 5);
			this.PosScroll.Name = "PosScroll";
			this.PosScroll.Size = new System.Drawing.Size(200, 40);
			this.PosScroll.TabIndex = 55;
			this.PosScroll.Scroll += new System.Windows.Forms.ScrollEventHandler(this.PosScroll_Scroll);
			this.ToolTip1.SetToolTip(this.PosScroll, "");
			// 
			// CmdStep
			// 
			this.CmdStep.Location = new System.Drawing.Point(173, 54);
			this.CmdStep.Name = "CmdStep";
			this.CmdStep.Size = new System.Drawing.Size(40, 22);
			this.CmdStep.TabIndex = 82;
			this.CmdStep.TabStop = false;
			this.CmdStep.Text = "";
			this.CmdStep.UseVisualStyleBackColor = true;
			this.ToolTip1.SetToolTip(this.CmdStep, "Advances to the next group of notes in the song");
			this.CmdStep.Visible = false;
			this.CmdStep.Click += new System.EventHandler(this.CmdStep_Click);
			// 
			// AudioOutSrc
			// 
			this.AudioOutSrc.Location = new System.Drawing.Point(75, 94);
			this.AudioOutSrc.Name = "AudioOutSrc";
			this.AudioOutSrc.Size = new System.Drawing.Size(24, 24);
			this.AudioOutSrc.TabIndex = 83;
			this.AudioOutSrc.TabStop = false;
			this.ToolTip1.SetToolTip(this.AudioOutSrc, "Select soundcard audio source and adjust volume controls for playing audio");
			this.AudioOutSrc.UseVisualStyleBackColor = false;
			this.AudioOutSrc.Click += new System.EventHandler(this.AudioInOutSrc_Click);
			// 
			// AudioInSrc
			// 
			this.AudioInSrc.Location = new System.Drawing.Point(99, 94);
			this.AudioInSrc.Name = "AudioInSrc";
			this.AudioInSrc.Size = new System.Drawing.Size(24, 24);
			this.AudioInSrc.TabIndex = 74;
			this.AudioInSrc.TabStop = false;
			this.ToolTip1.SetToolTip(this.AudioInSrc, "Select soundcard audio source and adjust volume controls for recording audio");
			this.AudioInSrc.UseVisualStyleBackColor = false;
			this.AudioInSrc.Click += new System.EventHandler(this.AudioInOutSrc_Click);
			// 
			// TextTmp
			// 
			this.TextTmp.Location = new System.Drawing.Point(388, 396);
			this.TextTmp.Name = "TextTmp";
			this.TextTmp.ReadOnly = true;
			this.TextTmp.Size = new System.Drawing.Size(25, 20);
			this.TextTmp.TabIndex = 57;
			this.TextTmp.Visible = false;
			// 
			// ProgressLabel
			// 
			this.ProgressLabel.Location = new System.Drawing.Point(8, 5);
			this.ProgressLabel.Name = "ProgressLabel";
			this.ProgressLabel.Size = new System.Drawing.Size(114, 17);
			this.ProgressLabel.TabIndex = 54;
			this.ProgressLabel.Text = "Progress:";
			this.ProgressLabel.Visible = false;
			// 
			// Status
			// 
			this.Status.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Status.Enabled = false;
			this.Status.ForeColor = System.Drawing.Color.Black;
			this.Status.Location = new System.Drawing.Point(4, 5);
			this.Status.Name = "Status";
			this.Status.Size = new System.Drawing.Size(200, 32);
			this.Status.TabIndex = 68;
			this.Status.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.Status.Visible = false;
			// 
			// CmdPosText
			// 
			this.CmdPosText.Location = new System.Drawing.Point(218, 5);
			this.CmdPosText.Name = "CmdPosText";
			this.CmdPosText.Size = new System.Drawing.Size(62, 22);
			this.CmdPosText.TabIndex = 44;
			this.CmdPosText.Text = "Time";
			this.CmdPosText.UseVisualStyleBackColor = true;
			this.ToolTip1.SetToolTip(this.CmdPosText, "Indicates song\'s current position in hundredths of seconds");
			this.CmdPosText.Click += new System.EventHandler(this.CmdPosText_Click);
			// 
			// CmdMousePosText
			// 
			this.CmdMousePosText.Location = new System.Drawing.Point(282, 5);
			this.CmdMousePosText.Name = "CmdMousePosText";
			this.CmdMousePosText.Size = new System.Drawing.Size(62, 22);
			this.CmdMousePosText.TabIndex = 45;
			this.CmdMousePosText.Text = "Mouse";
			this.CmdMousePosText.UseVisualStyleBackColor = true;
			this.CmdMousePosText.Click += new System.EventHandler(this.CmdPosText_Click);
			// 
			// LabelMousePosText
			// 
			this.LabelMousePosText.BackColor = System.Drawing.Color.Black;
			this.LabelMousePosText.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.LabelMousePosText.ForeColor = System.Drawing.Color.LightGreen;
			this.LabelMousePosText.Location = new System.Drawing.Point(282, 28);
			this.LabelMousePosText.Name = "LabelMousePosText";
			this.LabelMousePosText.Size = new System.Drawing.Size(62, 18);
			this.LabelMousePosText.TabIndex = 48;
			this.LabelMousePosText.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.LabelMousePosText.MouseMove += new System.Windows.Forms.MouseEventHandler(this.LabelMousePosText_MouseMove);
			// 
			// LabelPosText
			// 
			this.LabelPosText.BackColor = System.Drawing.Color.Black;
			this.LabelPosText.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.LabelPosText.ForeColor = System.Drawing.Color.LightGreen;
			this.LabelPosText.Location = new System.Drawing.Point(218, 28);
			this.LabelPosText.Name = "LabelPosText";
			this.LabelPosText.Size = new System.Drawing.Size(62, 18);
			this.LabelPosText.TabIndex = 7;
			this.LabelPosText.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.LabelPosText.Click += new System.EventHandler(this.CmdPosText_Click);
			// 
			// LabelPosStartEnd
			// 
			this.LabelPosStartEnd.BackColor = System.Drawing.Color.Black;
			this.LabelPosStartEnd.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.LabelPosStartEnd.ForeColor = System.Drawing.Color.LightGreen;
			this.LabelPosStartEnd.Location = new System.Drawing.Point(218, 5);
			this.LabelPosStartEnd.Name = "LabelPosStartEnd";
			this.LabelPosStartEnd.Size = new System.Drawing.Size(62, 18);
			this.LabelPosStartEnd.TabIndex = 6;
			this.LabelPosStartEnd.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.ToolTip1.SetToolTip(this.LabelPosStartEnd, "Click this to change song\'s Start/Stop times");
			this.LabelPosStartEnd.Visible = false;
			this.LabelPosStartEnd.Click += new System.EventHandler(this.CmdPosText_Click);
			// 
			// CmdDur
			// 
			this.CmdDur.Location = new System.Drawing.Point(346, 5);
			this.CmdDur.Name = "CmdDur";
			this.CmdDur.Size = new System.Drawing.Size(62, 22);
			this.CmdDur.TabIndex = 45;
			this.CmdDur.Text = "Duration";
			this.CmdDur.UseVisualStyleBackColor = true;
			this.CmdDur.Click += new System.EventHandler(this.CmdPosText_Click);
			// 
			// LabelDur
			// 
			this.LabelDur.BackColor = System.Drawing.Color.Black;
			this.LabelDur.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.LabelDur.ForeColor = System.Drawing.Color.LightGreen;
			this.LabelDur.Location = new System.Drawing.Point(346, 28);
			this.LabelDur.Name = "LabelDur";
			this.LabelDur.Size = new System.Drawing.Size(62, 18);
			this.LabelDur.TabIndex = 47;
			this.LabelDur.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.LabelDur.Click += new System.EventHandler(this.CmdPosText_Click);
			// 
			// CueLabel
			// 
			this.CueLabel.AutoSize = true;
			this.CueLabel.Location = new System.Drawing.Point(412, 12);
			this.CueLabel.Name = "CueLabel";
			this.CueLabel.Size = new System.Drawing.Size(29, 13);
			this.CueLabel.TabIndex = 43;
			this.CueLabel.Text = "Cue:";
			this.ToolTip1.SetToolTip(this.CueLabel, "Repositions the song to the time associated with the selected cue point");
			this.CueLabel.Click += new System.EventHandler(this.CueLabel_Click);
			// 
			// NewCue
			// 
			this.NewCue.Location = new System.Drawing.Point(444, 5);
			this.NewCue.Name = "NewCue";
			this.NewCue.Size = new System.Drawing.Size(48, 20);
			this.NewCue.TabIndex = 69;
			this.NewCue.TabStop = false;
			this.NewCue.Text = "new";
			this.ToolTip1.SetToolTip(this.NewCue, "Bookmark song\'s current position in \"Cue\" list so you can quickly return to it l" +
					"ater");
			this.NewCue.UseVisualStyleBackColor = true;
			this.NewCue.Click += new System.EventHandler(this.NewCue_Click);
			// 
			// DeleteCue
			// 
			this.DeleteCue.Location = new System.Drawing.Point(492, 5);
			this.DeleteCue.Name = "DeleteCue";
			this.DeleteCue.Size = new System.Drawing.Size(50, 20);
			this.DeleteCue.TabIndex = 70;
			this.DeleteCue.TabStop = false;
			this.DeleteCue.Text = "delete";
			this.ToolTip1.SetToolTip(this.DeleteCue, "Deletes selected entry in Cue list");
			this.DeleteCue.UseVisualStyleBackColor = true;
			this.DeleteCue.Click += new System.EventHandler(this.DeleteCue_Click);
			// 
			// ComboCueList
			// 
			this.ComboCueList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboCueList.Location = new System.Drawing.Point(412, 28);
			this.ComboCueList.Name = "ComboCueList";
			this.ComboCueList.Size = new System.Drawing.Size(130, 21);
			this.ComboCueList.TabIndex = 71;
			this.ComboCueList.TabStop = false;
			this.ToolTip1.SetToolTip(this.ComboCueList, "Repositions the song to the time associated with the selected cue point");
			this.ComboCueList.DoubleClick += new System.EventHandler(this.ComboCueList_DoubleClick);
			this.ComboCueList.SelectedIndexChanged += new System.EventHandler(this.ComboCueList_SelectedIndexChanged);
			// 
			// ComboTrack
			// 
			this.ComboTrack.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboTrack.Location = new System.Drawing.Point(218, 57);
			this.ComboTrack.Name = "ComboTrack";
			this.ComboTrack.Size = new System.Drawing.Size(126, 21);
			this.ComboTrack.TabIndex = 39;
			this.ToolTip1.SetToolTip(this.ComboTrack, "Sets this song\'s active track");
			this.ComboTrack.SelectedIndexChanged += new System.EventHandler(this.ComboTrack_SelectedIndexChanged);
			// 
			// ComboAutomation
			// 
			this.ComboAutomation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboAutomation.Location = new System.Drawing.Point(346, 57);
			this.ComboAutomation.Name = "ComboAutomation";
			this.ComboAutomation.Size = new System.Drawing.Size(94, 21);
			this.ComboAutomation.TabIndex = 73;
			this.ComboAutomation.Visible = false;
			this.ComboAutomation.SelectedIndexChanged += new System.EventHandler(this.ComboAutomation_SelectedIndexChanged);
			this.ToolTip1.SetToolTip(this.ComboAutomation, "Control audio, MIDI and VST effects using Automation");
			// 
			// ComboListBox
			// 
			this.ComboListBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboListBox.Location = new System.Drawing.Point(388, 429);
			this.ComboListBox.Name = "ComboListBox";
			this.ComboListBox.Size = new System.Drawing.Size(41, 21);
			this.ComboListBox.TabIndex = 27;
			this.ComboListBox.Visible = false;
			this.ComboListBox.SelectedIndexChanged += new System.EventHandler(this.ComboListBox_SelectedIndexChanged);
			this.ComboListBox.DropDownClosed += new System.EventHandler(this.ComboListBox_DropDownClosed);
			// 
			// MixrScroll
			// 
			this.MixrScroll.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.MixrScroll.LargeChange = 1;
			this.MixrScroll.Location = new System.Drawing.Point(502, 534);
			this.MixrScroll.Name = "MixrScroll";
			this.MixrScroll.Size = new System.Drawing.Size(17, 58);
			this.MixrScroll.TabIndex = 56;
			this.MixrScroll.Visible = false;
			this.MixrScroll.ValueChanged += new System.EventHandler(this.MixrScroll_ValueChanged);
			this.MixrScroll.Scroll += new System.Windows.Forms.ScrollEventHandler(this.MixrScroll_Scroll);
			// 
			// MixrPict
			// 
			this.MixrPict.Location = new System.Drawing.Point(388, 542);
			this.MixrPict.Name = "MixrPict";
			this.MixrPict.Size = new System.Drawing.Size(106, 58);
			this.MixrPict.TabIndex = 85;
			this.MixrPict.TabStop = false;
			this.MixrPict.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MixrPict_MouseMove);
			this.MixrPict.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MixrPict_MouseDown);
			this.MixrPict.Paint += new System.Windows.Forms.PaintEventHandler(this.MixrPict_Paint);
			this.MixrPict.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MixrPict_MouseUp);
			// 
			// SliderTmp
			// 
			this.SliderTmp.AutoScale = false;
			this.SliderTmp.BorderColor = System.Drawing.Color.DarkGray;
			this.SliderTmp.Image = asUiCtrls.EnumExtPics.none;
			this.SliderTmp.Location = new System.Drawing.Point(388, 218);
			this.SliderTmp.Maximum = 100;
			this.SliderTmp.Minimum = 0;
			this.SliderTmp.Name = "SliderTmp";
			this.SliderTmp.Sensitivity = asUiCtrls.EnumSliderSensitivity.NORMAL;
			this.SliderTmp.Size = new System.Drawing.Size(121, 17);
			this.SliderTmp.Style = asUiCtrls.EnumSliderStyle.ARW_HORZ;
			this.SliderTmp.TabIndex = 62;
			this.SliderTmp.Value = 0;
			this.SliderTmp.Visible = false;
			this.SliderTmp.Leave += new System.EventHandler(this.SliderTmp_LostFocus);
			this.SliderTmp.Scroll += new System.Windows.Forms.ScrollEventHandler(this.SliderTmp_Scroll);
			this.SliderTmp.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SliderTmp_MouseUp);
			// 
			// SliderRecordMonitor
			// 
			this.SliderRecordMonitor.AutoScale = false;
			this.SliderRecordMonitor.BorderColor = System.Drawing.Color.DarkGray;
			this.SliderRecordMonitor.Image = asUiCtrls.EnumExtPics.none;
			this.SliderRecordMonitor.Location = new System.Drawing.Point(529, 123);
			this.SliderRecordMonitor.Maximum = 100;
			this.SliderRecordMonitor.Minimum = 0;
			this.SliderRecordMonitor.Name = "SliderRecordMonitor";
			this.SliderRecordMonitor.Sensitivity = asUiCtrls.EnumSliderSensitivity.NORMAL;
			this.SliderRecordMonitor.Size = new System.Drawing.Size(109, 14);
			this.SliderRecordMonitor.Style = asUiCtrls.EnumSliderStyle.ARW_HORZ;
			this.SliderRecordMonitor.TabIndex = 23;
			this.ToolTip1.SetToolTip(this.SliderRecordMonitor, "Ouptut volume of audio track(s) being recorded.");
			this.SliderRecordMonitor.Value = 0;
			this.SliderRecordMonitor.Visible = false;
			this.SliderRecordMonitor.Scroll += new System.Windows.Forms.ScrollEventHandler(this.SliderRecordMonitor_Scroll);
			this.SliderRecordMonitor.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SliderRecordMonitor_MouseDown);
			this.SliderRecordMonitor.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SliderRecordMonitor_MouseUp);
			this.SliderRecordMonitor.ValueChanged += new System.EventHandler(this.SliderRecordMonitor_ValueChanged);
			// 
			// HintLoopEdit
			// 
			this.HintLoopEdit.Location = new System.Drawing.Point(4, 117);
			this.HintLoopEdit.Name = "HintLoopEdit";
			this.HintLoopEdit.Size = new System.Drawing.Size(120, 20);
			this.HintLoopEdit.Visible = false;
			this.HintLoopEdit.Multiline = true;
			this.HintLoopEdit.ReadOnly = true;
			this.HintLoopEdit.TabStop = false;
			// 
			// CmdExitLoopEdit
			// 
			this.CmdExitLoopEdit.Location = new System.Drawing.Point(218, 5);
			this.CmdExitLoopEdit.Name = "CmdExitLoopEdit";
			this.CmdExitLoopEdit.Size = new System.Drawing.Size(200, 22);
			this.CmdExitLoopEdit.TabIndex = 44;
			this.CmdExitLoopEdit.Text = "Return to the loop editor for this track";
			this.CmdExitLoopEdit.UseVisualStyleBackColor = true;
			this.CmdExitLoopEdit.Visible = false;
			this.CmdExitLoopEdit.Click += new System.EventHandler(this.CmdExitLoopEdit_Click);
			// 
			// LabelQuality
			// 
			this.LabelQuality.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.LabelQuality.Location = new System.Drawing.Point(75, 117);
			this.LabelQuality.Name = "LabelQuality";
			this.LabelQuality.Size = new System.Drawing.Size(120, 20);
			this.LabelQuality.TabIndex = 71;
			this.LabelQuality.Click += new System.EventHandler(this.CmdAudioOut_Click);
			// 
			// LabelBigPos
			// 
			this.LabelBigPos.BackColor = System.Drawing.Color.Black;
			this.LabelBigPos.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.LabelBigPos.ForeColor = System.Drawing.Color.LightGreen;
			this.LabelBigPos.Location = new System.Drawing.Point(582, 5);
			this.LabelBigPos.Name = "LabelBigPos";
			this.LabelBigPos.Size = new System.Drawing.Size(270, 67);
			this.LabelBigPos.TabIndex = 67;
			this.LabelBigPos.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.LabelBigPos.Visible = false;
			this.LabelBigPos.MouseDown += new System.Windows.Forms.MouseEventHandler(this.LabelBigPos_MouseDown);
			// 
			// LabelFreeDisk1
			// 
			this.LabelFreeDisk1.Location = new System.Drawing.Point(0, 0);
			this.LabelFreeDisk1.Name = "LabelFreeDisk1";
			this.LabelFreeDisk1.Size = new System.Drawing.Size(54, 13);
			this.LabelFreeDisk1.TabIndex = 50;
			this.LabelFreeDisk1.Text = "Free Disk";
			this.LabelFreeDisk1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.LabelFreeDisk1.Visible = false;
			// 
			// LabelFreeDisk2
			// 
			this.LabelFreeDisk2.BackColor = System.Drawing.Color.Black;
			this.LabelFreeDisk2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.LabelFreeDisk2.ForeColor = System.Drawing.Color.LightGreen;
			this.LabelFreeDisk2.Location = new System.Drawing.Point(0, 0);
			this.LabelFreeDisk2.Name = "LabelFreeDisk2";
			this.LabelFreeDisk2.Size = new System.Drawing.Size(33, 17);
			this.LabelFreeDisk2.TabIndex = 51;
			this.LabelFreeDisk2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.ToolTip1.SetToolTip(this.LabelFreeDisk2, "Number of free minutes of disk space on current song\'s disk drive - used to save " +
					".WAV files for Audio tracks");
			this.LabelFreeDisk2.Visible = false;
			// 
			// LabelRamUsage1
			// 
			this.LabelRamUsage1.Location = new System.Drawing.Point(0, 0);
			this.LabelRamUsage1.Name = "LabelRamUsage1";
			this.LabelRamUsage1.Size = new System.Drawing.Size(54, 13);
			this.LabelRamUsage1.TabIndex = 69;
			this.LabelRamUsage1.Text = "RAM";
			this.LabelRamUsage1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.LabelRamUsage1.Visible = false;
			// 
			// LabelRamUsage2
			// 
			this.LabelRamUsage2.BackColor = System.Drawing.Color.Black;
			this.LabelRamUsage2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.LabelRamUsage2.ForeColor = System.Drawing.Color.LightGreen;
			this.LabelRamUsage2.Location = new System.Drawing.Point(0, 0);
			this.LabelRamUsage2.Name = "LabelRamUsage2";
			this.LabelRamUsage2.Size = new System.Drawing.Size(33, 17);
			this.LabelRamUsage2.TabIndex = 70;
			this.LabelRamUsage2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.ToolTip1.SetToolTip(this.LabelRamUsage2, "Megabytes of RAM memory in use by Anvil Studio");
			this.LabelRamUsage2.Visible = false;
			this.LabelRamUsage2.DoubleClick += new System.EventHandler(this.LabelRamUsage2_DoubleClick);
			// 
			// LabelCpu1
			// 
			this.LabelCpu1.Location = new System.Drawing.Point(0, 0);
			this.LabelCpu1.Name = "LabelCpu1";
			this.LabelCpu1.Size = new System.Drawing.Size(54, 13);
			this.LabelCpu1.TabIndex = 66;
			this.LabelCpu1.Text = "CPU";
			this.LabelCpu1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.ToolTip1.SetToolTip(this.LabelCpu1, "Percent of computer\'s time being used by Anvil Studio");
			this.LabelCpu1.Visible = false;
			// 
			// LabelCpu2
			// 
			this.LabelCpu2.BackColor = System.Drawing.Color.Black;
			this.LabelCpu2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.LabelCpu2.ForeColor = System.Drawing.Color.LightGreen;
			this.LabelCpu2.Location = new System.Drawing.Point(0, 0);
			this.LabelCpu2.Name = "LabelCpu2";
			this.LabelCpu2.Size = new System.Drawing.Size(33, 17);
			this.LabelCpu2.TabIndex = 65;
			this.LabelCpu2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.ToolTip1.SetToolTip(this.LabelCpu2, "Percent of computer\'s time being used by Anvil Studio");
			this.LabelCpu2.Visible = false;
			// 
			// LabelVolMaster
			// 
			this.LabelVolMaster.Location = new System.Drawing.Point(229, 89);
			this.LabelVolMaster.Name = "LabelVolMaster";
			this.LabelVolMaster.Size = new System.Drawing.Size(90, 13);
			this.LabelVolMaster.TabIndex = 74;
			this.LabelVolMaster.Text = "Master Vol";
			this.LabelVolMaster.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// LabelVolAudioOut
			// 
			this.LabelVolAudioOut.Location = new System.Drawing.Point(229, 117);
			this.LabelVolAudioOut.Name = "LabelVolAudioOut";
			this.LabelVolAudioOut.Size = new System.Drawing.Size(90, 13);
			this.LabelVolAudioOut.TabIndex = 72;
			this.LabelVolAudioOut.Text = "Audio Vol";
			this.LabelVolAudioOut.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// LabelVolSynth
			// 
			this.LabelVolSynth.Location = new System.Drawing.Point(229, 103);
			this.LabelVolSynth.Name = "LabelVolSynth";
			this.LabelVolSynth.Size = new System.Drawing.Size(90, 13);
			this.LabelVolSynth.TabIndex = 63;
			this.LabelVolSynth.Text = "Internal Synth Vol";
			this.LabelVolSynth.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// TrackLabel
			// 
			this.TrackLabel.Location = new System.Drawing.Point(11, 60);
			this.TrackLabel.Name = "TrackLabel";
			this.TrackLabel.Size = new System.Drawing.Size(76, 17);
			this.TrackLabel.TabIndex = 28;
			this.TrackLabel.Text = "Active Track:";
			// 
			// PictToolbar
			// 
			this.PictToolbar.Location = new System.Drawing.Point(510, 5);
			this.PictToolbar.Name = "PictToolbar";
			this.PictToolbar.Size = new System.Drawing.Size(380, 38);
			this.PictToolbar.TabIndex = 86;
			this.PictToolbar.TabStop = false;
			this.PictToolbar.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PictToolbar_MouseMove);
			this.PictToolbar.Click += new System.EventHandler(this.PictToolbar_Click);
			this.PictToolbar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PictToolbar_MouseDown);
			this.PictToolbar.Paint += new System.Windows.Forms.PaintEventHandler(this.PictToolbar_Paint);
			// 
			// Core
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.ClientSize = new System.Drawing.Size(793, 809);
			this.ControlBox = false;
			this.Controls.Add(this.PosScroll);
			this.Controls.Add(this.Progress);
			this.Controls.Add(this.ProgressLabel);
			this.Controls.Add(this.Status);
			this.Controls.Add(this.CmdPosText);
			this.Controls.Add(this.CmdMousePosText);
			this.Controls.Add(this.LabelMousePosText);
			this.Controls.Add(this.LabelPosText);
			this.Controls.Add(this.LabelPosStartEnd);
			this.Controls.Add(this.CmdDur);
			this.Controls.Add(this.LabelDur);
			this.Controls.Add(this.CueLabel);
			this.Controls.Add(this.NewCue);
			this.Controls.Add(this.DeleteCue);
			this.Controls.Add(this.ComboCueList);
			this.Controls.Add(this.CheckRecordMonitor);
			this.Controls.Add(this.SliderVolMaster);
			this.Controls.Add(this.CheckAutoScale);
			this.Controls.Add(this.ComboAutomation);
			this.Controls.Add(this.CmdStartRewireSlaveApps);
			this.Controls.Add(this.CmdAudioOut);
			this.Controls.Add(this.AudioInSrc);
			this.Controls.Add(this.CheckAutoMixVol);
			this.Controls.Add(this.SliderSensitivity);
			this.Controls.Add(this.SliderVolAudioMix);
			this.Controls.Add(this.TapeBtn_SkipSong);
			this.Controls.Add(this.TapeBtn_Rec);
			this.Controls.Add(this.TapeBtn_Vu);
			this.Controls.Add(this.TapeBtn_Play);
			this.Controls.Add(this.TapeBtn_Stop);
			this.Controls.Add(this.TapeBtn_Rew);
			this.Controls.Add(this.PictVuMaster);
			this.Controls.Add(this.CmdEditTrack);
			this.Controls.Add(this.CmdStep);
			this.Controls.Add(this.AudioOutSrc);
			this.Controls.Add(this.TextTmp);
			this.Controls.Add(this.ComboTrack);
			this.Controls.Add(this.ComboListBox);
			this.Controls.Add(this.MixrScroll);
			this.Controls.Add(this.MixrPict);
			this.Controls.Add(this.PictToolbar);
			this.Controls.Add(this.SliderTmp);
			this.Controls.Add(this.SliderVolSynth);
			this.Controls.Add(this.SliderVolAudioOut);
			this.Controls.Add(this.SliderRecordMonitor);
			this.Controls.Add(this.HintLoopEdit);
			this.Controls.Add(this.CmdExitLoopEdit);
			this.Controls.Add(this.LabelQuality);
			this.Controls.Add(this.LabelBigPos);
			this.Controls.Add(this.LabelFreeDisk1);
			this.Controls.Add(this.LabelFreeDisk2);
			this.Controls.Add(this.LabelCpu1);
			this.Controls.Add(this.LabelCpu2);
			this.Controls.Add(this.LabelRamUsage1);
			this.Controls.Add(this.LabelRamUsage2);
			this.Controls.Add(this.LabelVolMaster);
			this.Controls.Add(this.LabelVolAudioOut);
			this.Controls.Add(this.LabelVolSynth);
			this.Controls.Add(this.TrackLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Core";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			((System.ComponentModel.ISupportInitialize)(this.Progress)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.PictVuMaster)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.MixrPict)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.PictToolbar)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}/*InitializeComponent*/
	}/*Core*/
}/*astudio*/
