/*
 * Presents the port settings: the audio in and out devices, the MIDI In device, the synthesizers
 * on the first MIDI Out port, and a tab for loading a VST-Instrument in place of that port.
 * ShowHide shows and closes the form, and it keeps the open instance in a static field so that
 * Active can return it. UpdateLists and EnableButtons fill the controls from SynthMgr and Wvm and
 * set their state. The handlers write changes back to those managers, mostly for port 0 and synth
 * 0. The shared flag m_fIgnoreEvents is raised while code changes lists and checkboxes itself, so
 * their change handlers do not treat those changes as user actions.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	public class Ports : IAsEditForm
	{
		/// <summary>
		/// Disposes the designer container, which owns ToolTip1. Only Dispose(true) calls it.
		/// </summary>
		private void m_DestroyComponents()
		{
			if (components != null)
			{
				components.Dispose();
			}
		}
	
	    public Ports()
	    {
	        // bDone stays false if InitializeComponent or AfterConstructed throws. The finally
	        // block then disposes the partly built form before the exception propagates.
	        bool bDone = false;
	        try
	        {
	            InitializeComponent();
	            AfterConstructed();
	            bDone = true;
	        }
	        finally
	        {
	            if (!bDone)
	            {
	                base.Dispose(true);
	            }
	        }
	    }
	
	    /// <summary>
	    /// Builds the control tree. The audio and MIDI In selectors sit directly on the form, and
	    /// the MIDI Out and VST-Instrument settings sit on the two pages of TabCtrl. TsMidiOutPort
	    /// is added first so it is tab 0, which ISynthSelected and EnableButtons rely on. Layout is
	    /// suspended on each container during setup and resumed at the end.
	    /// </summary>
	    private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.CmdAudioSubsystem = new System.Windows.Forms.Button();
            this.CheckEliminateFeedback = new System.Windows.Forms.CheckBox();
            this.FrameSelSynths = new UiFrame1();
            this.CheckVstiHandlesPanVol = new System.Windows.Forms.CheckBox();
            this.FrameMidiOutProps = new UiFrame1();
            this.CheckTooSlowToEcho = new System.Windows.Forms.CheckBox();
            this.CmdVstiProperties = new System.Windows.Forms.Button();
            this.CmdLoadVsti = new System.Windows.Forms.Button();
            this.CmdShowSupportedVSTis = new System.Windows.Forms.Button();
            this.CheckMidiThru = new System.Windows.Forms.CheckBox();
            this.CmdLoadPatchlibOrSoundfont = new System.Windows.Forms.Button();
            this.CmdShowPatchlib = new System.Windows.Forms.Button();
            this.FrameUpgrade = new UiFrame1();
            this.WavePortOut = new System.Windows.Forms.ComboBox();
            this.WavePortIn = new System.Windows.Forms.ComboBox();
            this.SynthList = new System.Windows.Forms.ListBox();
            this.ComboMidiPortIn = new System.Windows.Forms.ComboBox();
            this.ComboMidiPortOut = new System.Windows.Forms.ComboBox();
            this.LabelAudioOut = new System.Windows.Forms.Label();
            this.LabelAudioIn = new System.Windows.Forms.Label();
            this.LabelMidiIn = new System.Windows.Forms.Label();
            this.LabelUpgrade = new System.Windows.Forms.Label();
            this.LabelVstiDefn = new System.Windows.Forms.Label();
            this.LabelCurVsti = new System.Windows.Forms.Label();
            this.TextVstiName = new System.Windows.Forms.TextBox();
            this.LabelLoadingVsti = new System.Windows.Forms.Label();
            this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.CmdTestMidiConn = new System.Windows.Forms.Button();
            this.TabCtrl = new System.Windows.Forms.TabControl();
            this.TsVSTi = new System.Windows.Forms.TabPage();
            this.TsMidiOutPort = new System.Windows.Forms.TabPage();
            this.FrameSelSynths.SuspendLayout();
            this.FrameMidiOutProps.SuspendLayout();
            this.FrameUpgrade.SuspendLayout();
            this.TabCtrl.SuspendLayout();
            this.TsVSTi.SuspendLayout();
            this.TsMidiOutPort.SuspendLayout();
            this.SuspendLayout();
            // 
            // CmdAudioSubsystem
            // 
            this.CmdAudioSubsystem.Location = new System.Drawing.Point(89, 8);
			this.CmdAudioSubsystem.Name = "CmdAudioSubsystem";
			this.CmdAudioSubsystem.Size = ((System.Drawing.Size)(new System.Drawing.Size(203, 25)));
			this.CmdAudioSubsystem.TabIndex = 0;
			this.CmdAudioSubsystem.Text = "ASIO, VST, DirectX Effects plugins...";
			this.CmdAudioSubsystem.UseVisualStyleBackColor = true;
			this.CmdAudioSubsystem.Click += new System.EventHandler(this.CmdAudioSubsystem_Click);
			//
			// WavePortOut
			//
			this.WavePortOut.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.WavePortOut.Location = new System.Drawing.Point(89, 65);
			this.WavePortOut.Name = "WavePortOut";
			this.WavePortOut.Size = ((System.Drawing.Size)(new System.Drawing.Size(203, 21)));
			this.WavePortOut.TabIndex = 2;
			this.ToolTip1.SetToolTip(this.WavePortOut, "Device used for playing Audio");
			this.WavePortOut.SelectedIndexChanged += new System.EventHandler(this.WavePortOut_SelectedIndexChanged);
			//
			// WavePortIn
			//
			this.WavePortIn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.WavePortIn.Location = new System.Drawing.Point(89, 43);
			this.WavePortIn.Name = "WavePortIn";
			this.WavePortIn.Size = ((System.Drawing.Size)(new System.Drawing.Size(203, 21)));
			this.WavePortIn.TabIndex = 1;
			this.ToolTip1.SetToolTip(this.WavePortIn, "Default device used for recording Audio");
			this.WavePortIn.SelectedIndexChanged += new System.EventHandler(this.WavePortIn_SelectedIndexChanged);
			// 
            // ComboMidiPortIn
            //
			this.ComboMidiPortIn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboMidiPortIn.Location = new System.Drawing.Point(89, 96);
			this.ComboMidiPortIn.Name = "ComboMidiPortIn";
			this.ComboMidiPortIn.Size = ((System.Drawing.Size)(new System.Drawing.Size(203, 21)));
			this.ComboMidiPortIn.TabIndex = 3;
			this.ToolTip1.SetToolTip(this.ComboMidiPortIn, "Device to use for recording MIDI");
			this.ComboMidiPortIn.SelectedIndexChanged += new System.EventHandler(this.ComboMidiPortIn_SelectedIndexChanged);
			//
			// LabelAudioOut
			//
			this.LabelAudioOut.Location = new System.Drawing.Point(8, 68);
			this.LabelAudioOut.Name = "LabelAudioOut";
			this.LabelAudioOut.Size = ((System.Drawing.Size)(new System.Drawing.Size(80, 17)));
			this.LabelAudioOut.TabIndex = 16;
			this.LabelAudioOut.Text = "Audio Out Port:";
			//
			// LabelAudioIn
			//
			this.LabelAudioIn.Location = new System.Drawing.Point(16, 46);
			this.LabelAudioIn.Name = "LabelAudioIn";
			this.LabelAudioIn.Size = ((System.Drawing.Size)(new System.Drawing.Size(72, 17)));
			this.LabelAudioIn.TabIndex = 15;
			this.LabelAudioIn.Text = "Audio In Port:";
			//
			// LabelMidiIn
			//
			this.LabelMidiIn.Location = new System.Drawing.Point(20, 99);
			this.LabelMidiIn.Name = "LabelMidiIn";
			this.LabelMidiIn.Size = ((System.Drawing.Size)(new System.Drawing.Size(68, 17)));
			this.LabelMidiIn.TabIndex = 13;
			this.LabelMidiIn.Text = "MIDI In Port:";
			// 
			// LabelUpgrade
			// 
			this.LabelUpgrade.Location = new System.Drawing.Point(7, 14);
			this.LabelUpgrade.Name = "LabelUpgrade";
			this.LabelUpgrade.Size = ((System.Drawing.Size)(new System.Drawing.Size(276, 82)));
			this.LabelUpgrade.TabIndex = 15;
			//
			// TsVSTi
			//
			this.TsVSTi.Controls.Add(this.LabelVstiDefn);
			this.TsVSTi.Controls.Add(this.LabelCurVsti);
			this.TsVSTi.Controls.Add(this.TextVstiName);
			this.TsVSTi.Controls.Add(this.CmdVstiProperties);
			this.TsVSTi.Controls.Add(this.CmdLoadVsti);
			this.TsVSTi.Controls.Add(this.CmdShowSupportedVSTis);
			this.TsVSTi.Controls.Add(this.LabelLoadingVsti);
			this.TsVSTi.Controls.Add(this.CheckVstiHandlesPanVol);
			this.TsVSTi.Location = new System.Drawing.Point(4, 22);
			this.TsVSTi.Name = "TsVSTi";
			this.TsVSTi.Size = ((System.Drawing.Size)(new System.Drawing.Size(584, 232)));
			this.TsVSTi.TabIndex = 1;
			this.TsVSTi.Text = "VST-Instrument";
			this.TsVSTi.UseVisualStyleBackColor = true;
			// 
			// LabelVstiDefn
			// 
			this.LabelVstiDefn.Location = new System.Drawing.Point(10, 5);
			this.LabelVstiDefn.Name = "LabelVstiDefn";
			this.LabelVstiDefn.Size = ((System.Drawing.Size)(new System.Drawing.Size(564, 34)));
			this.LabelVstiDefn.Text = "VST-Instruments are software synthesizers that can be downloaded from the Interne" +
    "t.  After you have downloaded one, and run its setup program if necessary, you c" +
    "an press \"Load a Virtual Instrument\" to begin using it.";
			// 
			// LabelCurVsti
			// 
			this.LabelCurVsti.Location = new System.Drawing.Point(10, 54);
			this.LabelCurVsti.Name = "LabelCurVsti";
			this.LabelCurVsti.Size = ((System.Drawing.Size)(new System.Drawing.Size(120, 17)));
			this.LabelCurVsti.Text = "Current VST-Instrument";
			// 
			// TextVstiName
			// 
			this.TextVstiName.Location = new System.Drawing.Point(130, 50);
			this.TextVstiName.Name = "TextVstiName";
			this.TextVstiName.ReadOnly = true;
			this.TextVstiName.Size = ((System.Drawing.Size)(new System.Drawing.Size(200, 20)));
			this.TextVstiName.TabIndex = 3;
			// 
			// CmdVstiProperties
			// 
			this.CmdVstiProperties.Location = new System.Drawing.Point(340, 48);
			this.CmdVstiProperties.Name = "CmdVstiProperties";
			this.CmdVstiProperties.Size = ((System.Drawing.Size)(new System.Drawing.Size(170, 25)));
			this.CmdVstiProperties.TabIndex = 0;
			this.CmdVstiProperties.Text = "Edit VSTi Properties...";
			this.CmdVstiProperties.UseVisualStyleBackColor = true;
			this.ToolTip1.SetToolTip(this.CmdVstiProperties, "Loads a VSTi .dll file");
			this.CmdVstiProperties.Click += new System.EventHandler(this.CmdVstiProperties_Click);
			// 
			// CmdLoadVsti
			// 
			this.CmdLoadVsti.Location = new System.Drawing.Point(130, 80);
			this.CmdLoadVsti.Name = "CmdLoadVsti";
			this.CmdLoadVsti.Size = ((System.Drawing.Size)(new System.Drawing.Size(200, 25)));
			this.CmdLoadVsti.TabIndex = 0;
			this.CmdLoadVsti.Text = "Load a Virtual Instrument(VSTi)...";
			this.CmdLoadVsti.UseVisualStyleBackColor = true;
			this.CmdLoadVsti.Click += new System.EventHandler(this.CmdLoadVsti_Click);
			//
			// LabelLoadingVsti
			//
			this.LabelLoadingVsti.Location = new System.Drawing.Point(340, 89);
			this.LabelLoadingVsti.Name = "LabelLoadingVsti";
			this.LabelLoadingVsti.Size = ((System.Drawing.Size)(new System.Drawing.Size(258, 18)));
			this.LabelLoadingVsti.Text = "Loading VST-Instrument...";
			this.LabelLoadingVsti.ForeColor = System.Drawing.Color.Red;
			this.LabelLoadingVsti.Visible = false;
			//
			// CmdShowSupportedVSTis
			//
			this.CmdShowSupportedVSTis.Location = new System.Drawing.Point(130, 110);
			this.CmdShowSupportedVSTis.Name = "CmdShowSupportedVSTis";
			this.CmdShowSupportedVSTis.Size = ((System.Drawing.Size)(new System.Drawing.Size(380, 25)));
			this.CmdShowSupportedVSTis.TabIndex = 0;
			this.CmdShowSupportedVSTis.Text = "Show a list of downloadable Virtual Instruments...";
			this.ToolTip1.SetToolTip(this.CmdShowSupportedVSTis, "Accesses the web for up to date list of VST-Instruments that have been tested with Anvil Studio");
			this.CmdShowSupportedVSTis.Click += new System.EventHandler(this.CmdShowSupportedVSTis_Click);
			//
			// CheckVstiHandlesPanVol
			//
			this.CheckVstiHandlesPanVol.Location = new System.Drawing.Point(130, 140);
			this.CheckVstiHandlesPanVol.Name = "CheckVstiHandlesPanVol";
			this.CheckVstiHandlesPanVol.Size = ((System.Drawing.Size)(new System.Drawing.Size(284, 20)));
			this.CheckVstiHandlesPanVol.TabIndex = 3;
			this.CheckVstiHandlesPanVol.Text = "This VST-Instrument responds to MIDI Pan and Vol events";
			this.ToolTip1.SetToolTip(this.CheckVstiHandlesPanVol, "When not set, Anvil Studio uses the track\'s balance and volume controls to adjust" +
    " the track\'s audio volume.");
			this.CheckVstiHandlesPanVol.Click += new System.EventHandler(this.CheckVstiHandlesPanVol_Click);
			// 
			// TabCtrl
			//
			this.TabCtrl.Controls.Add(this.TsMidiOutPort);
			this.TabCtrl.Controls.Add(this.TsVSTi);
			this.TabCtrl.Location = new System.Drawing.Point(10, 125);
			this.TabCtrl.Name = "TabCtrl";
			this.TabCtrl.SelectedIndex = 0;
			this.TabCtrl.Size = ((System.Drawing.Size)(new System.Drawing.Size(588, 278)));
			this.TabCtrl.TabIndex = 17;
			this.TabCtrl.SelectedIndexChanged += new System.EventHandler(this.TabCtrl_SelectedIndexChanged);
			// 
			// FrameSelSynths
			//
			this.FrameSelSynths.Controls.Add(this.SynthList);
			this.FrameSelSynths.Controls.Add(this.CheckTooSlowToEcho);
			this.FrameSelSynths.Controls.Add(this.CmdShowPatchlib);
			this.FrameSelSynths.Controls.Add(this.CmdLoadPatchlibOrSoundfont);
			this.FrameSelSynths.Location = new System.Drawing.Point(284, 15);
			this.FrameSelSynths.Name = "FrameSelSynths";
			this.FrameSelSynths.Size = ((System.Drawing.Size)(new System.Drawing.Size(290, 203)));
			this.FrameSelSynths.TabIndex = 11;
			this.FrameSelSynths.TabStop = false;
			this.FrameSelSynths.Text = "Synthesizers";
			//
			// SynthList
			//
			this.SynthList.Location = new System.Drawing.Point(10, 15);
			this.SynthList.Name = "SynthList";
			this.SynthList.Size = ((System.Drawing.Size)(new System.Drawing.Size(271, 96)));
			this.SynthList.TabIndex = 5;
			this.ToolTip1.SetToolTip(this.SynthList, "Select the synthesizer you want to assign to all tracks.");
			this.SynthList.SelectedIndexChanged += new System.EventHandler(this.SynthList_SelectedIndexChanged);
			//
			// CheckTooSlowToEcho
			//
			this.CheckTooSlowToEcho.Location = new System.Drawing.Point(7, 125);
			this.CheckTooSlowToEcho.Name = "CheckTooSlowToEcho";
			this.CheckTooSlowToEcho.Size = ((System.Drawing.Size)(new System.Drawing.Size(280, 20)));
			this.CheckTooSlowToEcho.TabIndex = 0;
			this.CheckTooSlowToEcho.Text = "Synth is too slow to echo incoming events";
			this.ToolTip1.SetToolTip(this.CheckTooSlowToEcho, "When checked, if active track is assigned to this synthesizer, when recording fro" +
    "m MIDI keyboard, keyboard will generate sound rather then this slow synthesizer");
			this.CheckTooSlowToEcho.Click += new System.EventHandler(this.CheckTooSlowToEcho_Click);
			// 
			// CmdShowPatchlib
			//  	
			this.CmdShowPatchlib.Location = new System.Drawing.Point(6, 144);
			this.CmdShowPatchlib.Name = "CmdShowPatchlib";
			this.CmdShowPatchlib.Size = ((System.Drawing.Size)(new System.Drawing.Size(275, 25)));
			this.CmdShowPatchlib.TabIndex = 6;
			this.CmdShowPatchlib.Text = "Show Synthesizer\'s Patch Library...";
			this.CmdShowPatchlib.UseVisualStyleBackColor = true;
			this.ToolTip1.SetToolTip(this.CmdShowPatchlib, "Edit the selected patch libraries properties");
			this.CmdShowPatchlib.Click += new System.EventHandler(this.CmdShowPatchlib_Click);
			//
			// CmdLoadPatchlibOrSoundfont
			//
			this.CmdLoadPatchlibOrSoundfont.Location = new System.Drawing.Point(6, 172);
			this.CmdLoadPatchlibOrSoundfont.Name = "CmdLoadPatchlibOrSoundfont";
			this.CmdLoadPatchlibOrSoundfont.Size = ((System.Drawing.Size)(new System.Drawing.Size(275, 25)));
			this.CmdLoadPatchlibOrSoundfont.TabIndex = 7;
			this.CmdLoadPatchlibOrSoundfont.Text = "Load Existing Patch Library...";
			this.CmdLoadPatchlibOrSoundfont.UseVisualStyleBackColor = true;
			this.ToolTip1.SetToolTip(this.CmdLoadPatchlibOrSoundfont, "Load a patch library (.MLB), Instrument Definition File (.INS), or SoundFont file" +
    " (.SF2)  to define your synthesizer\'s instruments");
			this.CmdLoadPatchlibOrSoundfont.Click += new System.EventHandler(this.CmdLoadPatchlibOrSoundfont_Click);
			//
			// FrameMidiOutProps
			//
			this.FrameMidiOutProps.Controls.Add(this.ComboMidiPortOut);
			this.FrameMidiOutProps.Controls.Add(this.CheckMidiThru);
			this.FrameMidiOutProps.Controls.Add(this.CheckEliminateFeedback);
			this.FrameMidiOutProps.Location = new System.Drawing.Point(0, 15);
			this.FrameMidiOutProps.Name = "FrameMidiOutProps";
			this.FrameMidiOutProps.Size = ((System.Drawing.Size)(new System.Drawing.Size(278, 203)));
			this.FrameMidiOutProps.TabIndex = 11;
			this.FrameMidiOutProps.TabStop = false;
			this.FrameMidiOutProps.Text = "MIDI Out Port";
			//
			// ComboMidiPortOut
			//
			this.ComboMidiPortOut.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboMidiPortOut.Location = new System.Drawing.Point(10, 20);
			this.ComboMidiPortOut.Name = "ComboMidiPortOut";
			this.ComboMidiPortOut.Size = ((System.Drawing.Size)(new System.Drawing.Size(203, 21)));
			this.ComboMidiPortOut.TabIndex = 4;
			this.ToolTip1.SetToolTip(this.ComboMidiPortOut, "Device to use for playing MIDI");
			this.ComboMidiPortOut.SelectedIndexChanged += new System.EventHandler(this.ComboMidiPortOut_SelectedIndexChanged);
			//
			// CheckMidiThru
			//
			this.CheckMidiThru.Location = new System.Drawing.Point(10, 50);
			this.CheckMidiThru.Name = "CheckMidiThru";
			this.CheckMidiThru.Size = ((System.Drawing.Size)(new System.Drawing.Size(252, 20)));
			this.CheckMidiThru.TabIndex = 9;
			this.CheckMidiThru.Text = "MIDI Thru enabled for selected MIDI Out Port";
			this.ToolTip1.SetToolTip(this.CheckMidiThru, "When set, MIDI event received from the MIDI In port is sent to this MIDI Out port" +
    "");
			this.CheckMidiThru.Click += new System.EventHandler(this.CheckMidiThru_Click);
			//
			// CheckEliminateFeedback
			//
			this.CheckEliminateFeedback.Location = new System.Drawing.Point(10, 70);
			this.CheckEliminateFeedback.Name = "CheckEliminateFeedback";
			this.CheckEliminateFeedback.Size = ((System.Drawing.Size)(new System.Drawing.Size(252, 20)));
			this.CheckEliminateFeedback.TabIndex = 11;
			this.CheckEliminateFeedback.Text = "Eliminate Feedback for this MIDI Out port";
			this.ToolTip1.SetToolTip(this.CheckEliminateFeedback, "Use this if MIDI devices are connected in a circular loop");
			this.CheckEliminateFeedback.Click += new System.EventHandler(this.CheckEliminateFeedback_Click);
			//
			// TsMidiOutPort
			//
			this.TsMidiOutPort.Controls.Add(this.FrameSelSynths);
			this.TsMidiOutPort.Controls.Add(this.FrameMidiOutProps);
			this.TsMidiOutPort.Controls.Add(this.CmdTestMidiConn);
			this.TsMidiOutPort.Location = new System.Drawing.Point(4, 22);
			this.TsMidiOutPort.Name = "TsMidiOutPort";
			this.TsMidiOutPort.Size = ((System.Drawing.Size)(new System.Drawing.Size(584, 232)));
			this.TsMidiOutPort.TabIndex = 0;
			this.TsMidiOutPort.Text = "MIDI Out Port";
			this.TsMidiOutPort.UseVisualStyleBackColor = true;
			//
			// CmdTestMidiConn
			//
			this.CmdTestMidiConn.Location = new System.Drawing.Point(0, 223);
			this.CmdTestMidiConn.Name = "CmdTestMidiConn";
			this.CmdTestMidiConn.Size = ((System.Drawing.Size)(new System.Drawing.Size(278, 25)));
			this.CmdTestMidiConn.TabIndex = 12;
			this.CmdTestMidiConn.Text = "Test MIDI Connections...";
			this.CmdTestMidiConn.UseVisualStyleBackColor = true;
			this.ToolTip1.SetToolTip(this.CmdTestMidiConn, "Test all MIDI In and Out ports");
			this.CmdTestMidiConn.Click += new System.EventHandler(this.CmdTestMidiConn_Click);
			//
			// FrameUpgrade
			//
			this.FrameUpgrade.Controls.Add(this.LabelUpgrade);
			this.FrameUpgrade.Location = new System.Drawing.Point(298, 3);
			this.FrameUpgrade.Name = "FrameUpgrade";
			this.FrameUpgrade.Size = ((System.Drawing.Size)(new System.Drawing.Size(300, 113)));
			this.FrameUpgrade.TabIndex = 11;
			this.FrameUpgrade.TabStop = false;
			//
			// Ports
			//
			this.AutoScaleDimensions = ((System.Drawing.SizeF)(new System.Drawing.SizeF(6F, 13F)));
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(610, 415);
			this.ControlBox = false;
			this.Controls.Add(this.CmdAudioSubsystem);
			this.Controls.Add(this.LabelAudioIn);
			this.Controls.Add(this.WavePortIn);
			this.Controls.Add(this.LabelAudioOut);
			this.Controls.Add(this.WavePortOut);
			this.Controls.Add(this.LabelMidiIn);
			this.Controls.Add(this.ComboMidiPortIn);
			this.Controls.Add(this.FrameUpgrade);
			this.Controls.Add(this.TabCtrl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Ports";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.FrameSelSynths.ResumeLayout(false);
			this.FrameMidiOutProps.ResumeLayout(false);
			this.FrameUpgrade.ResumeLayout(false);
			this.TabCtrl.ResumeLayout(false);
			this.TsVSTi.ResumeLayout(false);
			this.TsVSTi.PerformLayout();
			this.TsMidiOutPort.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

	    }

        //
        ///Next we'll dispatch events to overriden members from base class:
        ///
        protected override void OnFormClosed(System.Windows.Forms.FormClosedEventArgs e)
        {
            // Reports this form's unload to PageMgr with id 6 before the base close processing
            // runs.
            PageMgr.FormIsUnloaded(6);
            base.OnFormClosed(e);
        }

        protected override void OnEnter(System.EventArgs e)
        {
            // Each time the form gains focus the lists are reloaded, so device or synth changes
            // made elsewhere show here.
            UpdateLists();
            base.OnEnter(e);
        }

        /// <summary>
        /// flags is a bit set, and VT_SHOW and VT_CLOSE are tested separately, so one call can both
        /// show and close. The method always returns true, marshalled as a one-byte value.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool ShowHide(int flags)
        {
            if ((flags & VT_SHOW) != 0)
            {
                // On show, the mix is closed and m_pvsti is refreshed from port 0. The tab is then
                // chosen: tab 1 if port 0 hosts a VST-Instrument synth, otherwise tab 0.
                Rtas.CloseMix();
                // Setting SelectedIndex raises TabCtrl_SelectedIndexChanged, which calls
                // EnableButtons. With the flag raised, EnableButtons skips the block that releases
                // m_pvsti.
                m_fIgnoreEvents = true;
                m_pvsti = null;
                if (DXUtil.PortIsVstiSynth(0))
                {
                    m_pvsti = (VstEffect)SynthMgr.VstOfPort(0);
                }
                TabCtrl.SelectedIndex = ((m_pvsti != null) ? 1 : 0);
                m_fIgnoreEvents = false;
                UpdateLists();
                EnableButtons();
                // Set only after lists and buttons are ready, so Active() returns null until a
                // form has been shown.
                m_pformActive = this;
                base.Show();
            }
            if ((flags & VT_CLOSE) != 0)
            {
                // On close, the static reference is cleared first and the synths are logged. The
                // track-active and mix views that were closed on show are then reopened.
                m_pformActive = null;
                SynthMgr.LogSynths();
                base.Hide();
                Rtas.OpenTrackActive();
                Rtas.OpenMix();
                base.Close();
            }
            return true;
        }

        /// <summary>
        /// Returns the shown instance, or null if none has been shown or the last one was closed
        /// through ShowHide.
        /// </summary>
        public static Ports Active()
        {
            return m_pformActive;
        }

        /// <summary>
        /// Reloads the synth list, the MIDI In and MIDI Out combos and the wave in and out combos,
        /// selecting the current devices. The flag is held for the whole refill, so
        /// SelectedIndexChanged events raised by filling and selecting do not write back to
        /// SynthMgr or Wvm.
        /// </summary>
        public void UpdateLists()
        {
            m_fIgnoreEvents = true;

            FillSynths();

            SynthMgr.FillMidiPortInList(this.ComboMidiPortIn,MIDI_ENABLEDEVS);
            // Selection is made by item data, a device id, not by list position, so the default
            // MIDI In device is found wherever it lands in the list.
            UiCtrl.SetListIndexOfItemData(this.ComboMidiPortIn,SynthMgr.GetDefaultMidiDevIdIn());

            SynthMgr.FillMidiPortOutList(this.ComboMidiPortOut,MIDI_ENABLEDEVS);
            // The MIDI Out combo shows the device of port 0, the only port this form edits.
            UiCtrl.SetListIndexOfItemData(this.ComboMidiPortOut,SynthMgr.PortDevice(0));

            Wvm.FillWavePortInCombo(this.WavePortIn,0);
            Wvm.FillWavePortOutCombo(this.WavePortOut,1);

            m_fIgnoreEvents = false;
        }

        /// <summary>
        /// Perform one-time operations on this dialog once it's constructed
        /// </summary>
        private void AfterConstructed()
        {
            // Localization runs first, and the upgrade text is assigned after it, so LocalizeForm
            // does not touch that text.
            LocalizeGen.LocalizeForm(this);
            System.Drawing.Color showbackcolor = g.Core.BackColor;
            this.BackColor = showbackcolor;
            this.LabelUpgrade.Text = 
                "The free version of Anvil Studio can play to a single MIDI Out port or" +
                " VST-Instrument.  If you want to play to several MIDI Out ports and" +
                " VST-Instruments at the same time, assigning tracks to different ports," +
                " consider the optional Pro-Mix accessory, which can be purchased and" +
                " downloaded from www.music-shop.example.";
        }

        private void CmdAudioSubsystem_Click(object sender, System.EventArgs e)
        {
            // Opens the audio subsystem dialog placed inside the MDI frame, then reloads the lists
            // so that device changes made in the dialog appear here.
            DlgDXFilter dlg = new DlgDXFilter();
            LogUtil1.LogControlClick(this.CmdAudioSubsystem);
            MDI.SetTopLeftWithinMDI(dlg , this);
            dlg.ShowDlg(1);
            UpdateLists();
        }

        /// <summary>
        /// The list has two sections. First come the synth classes from FillSynthList, each item's
        /// data a class index. Then comes one entry per synth instance of the patch-library class,
        /// with the instance index as data. m_cClassesInList records the boundary. Example: with
        /// classes A, B and C, where B and C have instances and one patch-library synth exists, the
        /// selection moves to B, then C, and ends on the appended instance.
        /// </summary>
        private void FillSynths()
        {
            SynthMgr.FillSynthList(
                this.SynthList, ILIBFORMAT_FULL, -1);
            int count = this.SynthList.Items.Count;
            if(0 < count)
            {
                int i;
                for(i=0; i<count; i += 1)
                {
                    // A class with an instance (a result other than -1) is selected, and a later
                    // match overrides an earlier one.
                    if(SynthMgr.SynthInstanceOfClassIndex(UiCtrl.ItemDataOfIndex(this.SynthList,i)) != -1)
                    {
                        this.SynthList.SelectedIndex = i;
                    }
                }
            }
            m_cClassesInList = this.SynthList.Items.Count;
            // Items appended below come after the stored count, so any index at or beyond
            // m_cClassesInList holds a synth instance index, not a class index.
            int iClassPlib = SynthMgr.IClassOfProgId(AsK.STR_PROGID_PLIB);
            {
                int isynth;
                for(isynth=0; isynth<SynthMgr.SynthCount(); isynth += 1)
                {
                    if(SynthMgr.SynthIClass(isynth) == iClassPlib)
                    {
                        int iitem = this.SynthList.Items.Count;
                        UiCtrl.CtrlAddItem(this.SynthList,SynthMgr.GetSynthName(isynth),isynth);
                        this.SynthList.SelectedIndex = iitem;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a synth instance index, or -1 when the VST-Instrument tab is showing or nothing
        /// is selected. Example: with m_cClassesInList = 3, item 1 maps its class index through
        /// SynthInstanceOfClassIndex, which can be -1 if that class has no instance. Item 4 returns
        /// its item data directly.
        /// </summary>
        private int ISynthSelected()
        {
            int isynth =  - 1;
            if(this.TabCtrl.SelectedIndex == 0)
            {
                int iitem = this.SynthList.SelectedIndex;
                if(iitem >= 0)
                {
                    int ikey = UiCtrl.ItemDataOfSelectedIndex(this.SynthList);
                    if(iitem < m_cClassesInList)
                    {
                        isynth = SynthMgr.SynthInstanceOfClassIndex(ikey);
                    }
                    else
                    {
                        isynth = ikey;
                    }
                }
            }
            return isynth;
        }

        private void ComboMidiPortIn_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Only a user's selection changes the default MIDI In device; the refill in
            // UpdateLists is skipped by the flag.
            if(!m_fIgnoreEvents)
            {
                LogUtil1.LogControlClick(this.ComboMidiPortIn);
                SynthMgr.SetDefaultMidiDevIdIn(UiCtrl.ItemDataOfSelectedIndex(this.ComboMidiPortIn));
                   
            }
        }

        private void ComboMidiPortOut_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if(!m_fIgnoreEvents)
            {
                LogUtil1.LogControlClick(this.ComboMidiPortOut);
                // Reconfigures port 0 for the chosen device. It then refills the synth list under
                // the flag, because the synths on offer depend on the port.
                DoComboMidiPortOutClick(UiCtrl.ItemDataOfSelectedIndex(this.ComboMidiPortOut));
                m_fIgnoreEvents = true;
                FillSynths();
                m_fIgnoreEvents = false;
                EnableButtons();
            }
        }

        /// <summary>
        /// Sets visibility, enabled and checked state from the MIDI Out selection, port 0 and the
        /// selected tab. Tab 0 drives the synth buttons, and the other tab drives the pan/vol box.
        /// It then drops m_pvsti if port 0 no longer hosts that VST and shows the instrument's name
        /// or the none text.
        /// </summary>
        private void EnableButtons()
        {
            int iport, iDevMidiOut;
            bool showthruandfb = false;
            // -1 means no MIDI Out device is selected. The synth frame is then hidden and the thru
            // and feedback boxes stay disabled.
            iDevMidiOut = UiCtrl.ItemDataOfSelectedIndex(this.ComboMidiPortOut);
            if(iDevMidiOut != -1)
            {
                // Thru and feedback apply only when the device's technology is MOD_MIDIPORT.
                showthruandfb = (SynthMgr.DevTechnology(iDevMidiOut) == MOD_MIDIPORT);
                // The synth frame is shown when a patch-library class exists or the device is a
                // SoundFont device.
                bool useabledev = (
                    (SynthMgr.IClassOfProgId(AsK.STR_PROGID_PLIB) != -1) || SFontUtil.IsSfontDev(iDevMidiOut));
                this.FrameSelSynths.Visible = useabledev;

            }
            else
            {
                this.FrameSelSynths.Visible = false;
            }
            // An empty list is hidden even when its frame is visible.
            this.SynthList.Visible = (0 < this.SynthList.Items.Count);
            this.CheckMidiThru.Enabled = showthruandfb;
            this.CheckEliminateFeedback.Enabled = showthruandfb;
            // The checked state comes from port 0's settings, and the enabled state comes from the
            // device in the combo.
            UiCtrl.SetCheckBox(this.CheckMidiThru,SynthMgr.PortMidiThru(0));
            UiCtrl.SetCheckBox(this.CheckEliminateFeedback,SynthMgr.GetPortFlag(0,PORTFLAG_ELIMINATEFEEDBACK));
            if(this.TabCtrl.SelectedIndex == 0)
            {
                iport = this.ISynthSelected();
                if(iport >= 0)
                {
                    UiCtrl.SetCheckBox(this.CheckTooSlowToEcho,SynthMgr.GetSynthFlag(iport,SYNTH_FLAG_TOOSLOWTOECHO));
                    this.CheckTooSlowToEcho.Enabled = true;
                }
                else
                {
                    this.CheckTooSlowToEcho.Enabled = false;
                }
                // The load button is shown when more than one synth class exists or the selected
                // synth's port device is a SoundFont device.
                this.CmdLoadPatchlibOrSoundfont.Visible =
                    ((1 < SynthMgr.SynthClassCount()) ||
                    SFontUtil.IsSfontDev(SynthMgr.PortDevice(SynthMgr.PortOfSynth(iport))));
                this.CmdShowPatchlib.Enabled = ((iport >= 0));
                string szType;
                // The caption and tooltip depend on whether the MIDI Out device is a SoundFont
                // device. The SoundFont caption is the localized text for IDC_CMDLOAD_PATCHLIB.
                if(SFontUtil.IsSfontDev(iDevMidiOut))
                {
                    szType = "SoundFont file into the selected SoundCard.";
                    Localize1.SetCtrlCaptionIds(this.CmdLoadPatchlibOrSoundfont,IDC_CMDLOAD_PATCHLIB);
                }
                else
                {
                    szType = "patch library for a synthesizer, and adds that synthesizer to the selected MIDI port.";
                    UiCtrl.SetCtrlCaption(this.CmdLoadPatchlibOrSoundfont,"Load an Existing Patch Library...");
                }
                ToolTip1.SetToolTip(
                    this.CmdLoadPatchlibOrSoundfont, "Loads an existing " + szType);
            }
            else
            {
                // On the VST-Instrument tab the box reflects synth 0. It is checked when
                // VST_HANDLES_PANVOL is clear, and CheckVstiHandlesPanVol_Click stores the
                // inverse, so the box and the flag are always kept opposite.
                int isynth =  - 1;
                if(SynthMgr.SynthCount() > 0)
                {
                    isynth = 0;
                }
                this.CheckVstiHandlesPanVol.Visible = (m_pvsti != null);
                bool vstiHandlesPanVol;
                if(isynth >= 0)
                    vstiHandlesPanVol = !SynthMgr.GetSynthFlag(isynth,VST_HANDLES_PANVOL);
                else
                    vstiHandlesPanVol = false;
                UiCtrl.SetCheckBox(this.CheckVstiHandlesPanVol, vstiHandlesPanVol);
            }
            // Outside programmatic updates, a cached VST that no longer matches port 0's VST is
            // released and forgotten, so the name box then shows the none text.
            if(!m_fIgnoreEvents && (m_pvsti != null))
            {
                VstEffect vstijunk = m_pvsti;
                if(SynthMgr.VstOfPort(0) != vstijunk)
                {
                    PageMgr.ReleaseComObject(vstijunk);
                    m_pvsti = null;
                }
            }
            VstEffect vsti = m_pvsti;
            if(vsti == null)
            {
                this.TextVstiName.Text = AsK.SZ_NONE;
                this.CmdVstiProperties.Enabled = false;
            }
            else
            {
                this.TextVstiName.Text = vsti.Name;
                this.CmdVstiProperties.Enabled = true;
            }
        }

        /// <summary>
        /// Switching tabs changes which branch of EnableButtons runs. This handler does not check
        /// the flag.
        /// </summary>
        private void TabCtrl_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableButtons();
        }

        private void CmdTestMidiConn_Click(object sender, EventArgs e)
        {
            // Passes control to PageMgr, forcing the page with id 9 to show.
            PageMgr.ShowPageForce(9);
        }

        private void CheckEliminateFeedback_Click(object sender, EventArgs e)
        {
            // Writes the feedback flag of port 0 only for user clicks.
            if(!m_fIgnoreEvents)
            {
                SynthMgr.SetPortFlag(0,PORTFLAG_ELIMINATEFEEDBACK,UiCtrl.TestCheckBox(this.CheckEliminateFeedback));
            }
        }

        private void CheckVstiHandlesPanVol_Click(object sender, EventArgs e)
        {
            // Needs at least one synth, because it writes to synth 0. The stored flag is the
            // inverse of the box.
            if((!m_fIgnoreEvents && (SynthMgr.SynthCount() > 0)))
            {
                bool b = (!UiCtrl.TestCheckBox(this.CheckVstiHandlesPanVol));
                SynthMgr.SetSynthFlag(0,VST_HANDLES_PANVOL,b);
            }
        }

        private void CheckMidiThru_Click(object sender, EventArgs e)
        {
            if(!m_fIgnoreEvents)
            {
                // After thru is set on port 0, the box is read back from SynthMgr under the flag
                // so it shows the value actually kept. The MIDI handler is then refreshed to apply
                // it.
                SynthMgr.SetPortMidiThru(0,UiCtrl.TestCheckBox(this.CheckMidiThru));
                m_fIgnoreEvents = true;
                this.CheckMidiThru.Checked = SynthMgr.PortMidiThru(0);
                m_fIgnoreEvents = false;
                SynthMgr.RefreshMidiHandler();
            }
        }

        private void CheckTooSlowToEcho_Click(object sender, EventArgs e)
        {
            // No flag check here. The flag is written only when ISynthSelected finds a synth,
            // which happens only on tab 0 with a selection.
            int iport = ISynthSelected();
            if(iport != -1)
            {
                SynthMgr.SetSynthFlag(iport,SYNTH_FLAG_TOOSLOWTOECHO,UiCtrl.TestCheckBox(this.CheckTooSlowToEcho));
               
            }
        }

        private void WavePortIn_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if(!m_fIgnoreEvents)
            {
                LogUtil1.LogControlClick(this.WavePortIn);
                // Sets the wave in device, with true as the second argument, then reloads the
                // lists so the combos show the device now in effect.
                Wvm.SetWaveDevIdIn(UiCtrl.ItemDataOfSelectedIndex(this.WavePortIn),true);
                
                UpdateLists();
            }
        }

        private void WavePortOut_SelectedIndexChanged(object sender, EventArgs e)
        {
            if(!m_fIgnoreEvents)
            {
                LogUtil1.LogControlClick(this.WavePortOut);
                int cb = UiCtrl.ItemDataOfSelectedIndex(this.WavePortOut);
                // If ErrIfCantOpenWaveOut reports the device can't be opened, the combo is set
                // back to the current out device and nothing changes. A negative item data skips
                // that check and goes straight to SetWaveDevIdOut.
                if(cb >= 0 && Wvm.ErrIfCantOpenWaveOut(cb))
                {
                    UiCtrl.SetListIndexOfItemData(this.WavePortOut,Wvm.WaveDevIdOut());
                }
                else
                {
                    Wvm.SetWaveDevIdOut(cb ,
                                       true, true);
                    UpdateLists();
                }
            }
        }

        private void CmdShowPatchlib_Click(object sender, EventArgs e)
        {
            LogUtil1.LogControlClick(this.CmdShowPatchlib);
            // Opens the patch-library dialog for the selected synth instance. Nothing happens on
            // the VST-Instrument tab or when nothing is selected.
            int isynth = this.ISynthSelected();
            if(isynth != -1)
            {
                SynthMgr.SynthShowPatchlibDialog(isynth);
            }
        }

        /// <summary>
        /// Prompts for a file and finds its synth class from the extension or the file header. It
        /// then replaces a lone existing synth with a new instance of that class and points the
        /// MIDI tracks at it. .INS files use the patch-library class with an empty name, .SF2 files
        /// use the General MIDI class, and other files are read as a patch-library header.
        /// </summary>
        private void CmdLoadPatchlibOrSoundfont_Click(object sender, EventArgs e)
        {
            string szpath = null;
            string szSynthName = null;
            int iClass;
            string szLoadableFormats = null;
            LogUtil1.LogControlClick(this.CmdLoadPatchlibOrSoundfont);
            int iflags;
            // SoundFont files are offered in the prompt only when synth 0 is a SoundFont synth.
            if(SynthMgr.SynthIsSfont(0))
            {
                iflags = PROMPT_PLIBONLY | PROMPT_SFONTONLY;
            }
            else
            {
                iflags = PROMPT_PLIBONLY;
            }
            if(PageMgr.PromptPathSynth(
                 ref szpath, iflags | PROMPT_FORLOAD,szLoadableFormats))
            {
                byte[] bitstamp = null;
                byte[] bytename = null;
                byte[] bytePolicy = null;
                string sztag;
                short dum1;
                short dum2;

                string szabout = null;
                Exception error9e = null;
                // The extension tests look at the last four characters in upper case, so
                // "song.ins" matches ".INS".
                if(AsBase.StrUtl.Right(szpath,4).ToUpper() == ".INS")
                {
                    iClass =SynthMgr.IClassOfProgId(AsK.STR_PROGID_PLIB);
                    szSynthName = "";
                }
                else if(AsBase.StrUtl.Right(szpath,4).ToUpper() == ".SF2")
                {
                    iClass = SynthMgr.IClassOfGenMidi();
                }
                else
                {
                    BinaryReader fs = null;
                    try
                    {
                        // Header layout as read: a 12-byte stamp, one 16-bit value, a 15-byte
                        // name, three 16-bit values, then a 40-byte prog id. The 16-bit values are
                        // read only to step over them.
                        fs = new BinaryReader(File.Open(szpath,
                            FileMode.Open,
                            FileAccess.Read));
                        bitstamp = fs.ReadBytes(12);
                        dum1 = fs.ReadInt16();
                        bytename = fs.ReadBytes(15);
                        dum2 = fs.ReadInt16();
                        dum1 = fs.ReadInt16();
                        dum2 = fs.ReadInt16();
                        bytePolicy = fs.ReadBytes(40);

                        fs.Close();

                    }
                    catch (FileNotFoundException)
                    {
                        // A missing file shows a warning and ends the handler, which also skips
                        // EnableButtons.
                        ErrMgr.MsgWarningFileNotFound(szpath); 
                        return;
                    }
                    catch(Exception ex)
                    {
                        error9e = ex;
                        if (fs != null)
                        {
                            fs.Close();
                        }
                        ErrMgr.MsgWarningEx(ex, szpath);
                    }

                    // The trimmed 12-byte stamp must equal the tag text exactly, or the file is
                    // rejected as not a patch library.
                    sztag = AsBase.StrUtl.StrOfRgb(bitstamp).Trim();
                    if (string.Compare(sztag, "MIDILIB 1.04") != 0)
                    {
                        ErrMgr.AddinMsgBox("File \"" + szpath +
                                     "\" is not a valid patch library.");
                        return;
                    }
                    szabout = AsBase.StrUtl.StrOfRgb(bytePolicy).Trim();
                    // The 40-byte field names the class by prog id. An unknown id gives -1 and the
                    // unsupported-synthesizer message below.
                    iClass = SynthMgr.IClassOfProgId(szabout);
                    szSynthName = AsBase.StrUtl.StrOfRgb(bytename).Trim();

                    // An empty header name falls back to the file name part returned by SplitPath.
                    if (string.IsNullOrEmpty(szSynthName))
                    {
                        string szpathdir = null;
                        string szext = null;
                       AsBase.BaseFileUtil.SplitPath(szpath, ref szpathdir, ref szSynthName, ref szext);
                    }
                }
                if(iClass == -1)
                {
                    ErrMgr.AddinMsgBox(
                         "This patch library is for an unsupported synthesizer." + 
                         "\r\n" +
                         "You must first install the Anvil Studio patch library accessory id: " +
                         szabout + " for synthesizer " + szSynthName);
                    return;
                }
                // Only one synth is kept. If exactly one exists, the tracks are unbound (-1) and
                // it is removed, so the new instance becomes the only synth.
                if(SynthMgr.SynthCount() == 1)
                {
                    AssignAllMidiTracksToSynth(-1);
                    SynthMgr.RemoveSynth(0, false);
                }
                // Tracks are reassigned only when an instance was created (a result other than
                // -1).
                int iSynthNew = SynthMgr.SynthAddInstance(iClass, szSynthName, 0, szpath);
                SynthMgr.SetDefaultSynth(iSynthNew);
                if(iSynthNew != -1)
                {
                    AssignAllMidiTracksToSynth(iSynthNew);
                }
                // The refill is done under the flag so its selection changes do not run
                // SynthList_SelectedIndexChanged, which would remove and replace the synth again.
                m_fIgnoreEvents = true;
                FillSynths();
                m_fIgnoreEvents = false;
            }
            EnableButtons();
        }

        /// <summary>
        /// Loads a VST-Instrument from the chosen file and makes it port 0. The old port is
        /// removed, a new port and synth are created for it, and the MIDI tracks are assigned to
        /// that synth.
        /// </summary>
        private void CmdLoadVsti_Click(object sender, EventArgs e)
        {
            string szpath = "";
            if(PageMgr.PromptPathVst(ref szpath,PROMPT_VSTIONLY | PROMPT_FORLOAD))
            {
                bool bConnectVsti = false;
                // When RequiresVstI(false) is true, synth 0 is removed before loading.
                // bConnectVsti records whether all tracks were bound beforehand, so they can be
                // bound again at the end.
                if(AddinMgr.RequiresVstI(false))
                {
                    bConnectVsti = SynthMgr.AreAllTracksBoundToSynths();
                    SynthMgr.RemoveSynth(0,true);
                    m_pvsti = null;
                }
                // Update paints the label now, because the synchronous LoadVst call keeps the form
                // from painting until it returns.
                LabelLoadingVsti.Visible = true;
                LabelLoadingVsti.Update();
                VstEffect vstnew = (VstEffect)DXUtil.LoadVst(szpath,false);
                LabelLoadingVsti.Visible = false;
                if(vstnew != null)
                {
                    if(!DXUtil.IsVsti(vstnew))
                    {
                        ErrMgr.MsgWarning0("The selected VST is not a VST-Instrument");
                    }
                    else
                    {
                        string szname = vstnew.Name;
                        m_fIgnoreEvents = true;
                        // Moving the MIDI Out combo to item 0 under the flag keeps
                        // ComboMidiPortOut_SelectedIndexChanged from reconfiguring the port.
                        UiCtrl.SetCtrlListIndex(this.ComboMidiPortOut,0);
                        m_fIgnoreEvents = false;
                        SynthMgr.AreAllTracksBoundToSynths();
                        AssignAllMidiTracksToSynth( - 1);
                        if(!bConnectVsti)
                        {
                            bConnectVsti = SynthMgr.AreAllTracksBoundToSynths();
                        }
                        SynthMgr.RemovePort(0,true);
                        vstnew.Tag = -1;
                        int iport = DXUtil.CreatePortAndSynthForVSTi(vstnew,szname);
                        m_pvsti = vstnew;
                        int iSynth = SynthMgr.ISynthFirstOfPort(iport);
                        AssignAllMidiTracksToSynth(iSynth);
                        SynthMgr.ShowLoadedVstiTip();
                        SynthMgr.SetDefaultSynth(iSynth);
                    }
                }
                // Runs even when loading failed or the file was not an instrument, binding any
                // unbound tracks to the default synth.
                if(bConnectVsti)
                {
                    SynthMgr.BindUnboundTracksToSynths(SynthMgr.GetDefaultSynth());
                }
                EnableButtons();
            }
        }

        private void CmdVstiProperties_Click(object sender, EventArgs e)
        {
            // Acts only when port 0 hosts a VST-Instrument synth, and opens the dialog of that
            // port's first synth.
            if(DXUtil.PortIsVstiSynth(0))
            {
                SynthMgr.SynthShowPatchlibDialog(SynthMgr.ISynthFirstOfPort(0));
            }
        }

        private void CmdShowSupportedVSTis_Click(object sender, EventArgs e)
        {
            PageMgr.ShowSupportedVSTis();
        }

        /// <summary>
        /// Walks tracks from 1 + g_fHideTrack1 up to and including the track count, so tracks are
        /// 1-based and the first track is skipped when that value is 1. MIDI tracks get iSynthNew,
        /// where -1 unbinds them. Tracks on VSTi-FX synths, or on synths RewireUtil reports as its
        /// devices, keep their synth.
        /// </summary>
        private void AssignAllMidiTracksToSynth(int iSynthNew)
        {
            int trk;
            for(trk = 1 + SeqMgr.g_fHideTrack1; trk <= ((ITracks)g.Tracks).Count(); trk += 1)
            {
                if(TrkUtil.IsTrkKindMidi(TrkUtil.TrackKind(trk)))
                {
                    int isynth = TrkUtil.TrackSynth(trk);
                    if((!DXUtil.SynthIsVstiFX(isynth) &&
                        !RewireUtil.SynthIsRewireDev(isynth)))
                    {
                        TrkUtil.SetTrackSynth(trk,iSynthNew);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds port 0 around the chosen MIDI Out device and picks a synth for it. A
        /// VST-Instrument on port 0 is removed first. If no port exists one is added, and if that
        /// fails the combo is reset and the method returns. MIDI is turned off and the filter
        /// handler is set while the port changes; the saved handler is restored afterwards.
        /// </summary>
        private void DoComboMidiPortOutClick(int iDevMidiOut)
        {
            if(!m_fIgnoreEvents)
            {
                if(iDevMidiOut < 0)
                {
                    EnableButtons();
                    return;
                }
                if(DXUtil.PortIsVstI(0))
                {
                    SynthMgr.RemovePort(0,true);
                }
                if(SynthMgr.PortCount() == 0)
                {
                    SynthMgr.PortAdd1stTime(iDevMidiOut);
                }
                if(SynthMgr.PortCount() == 0)
                {
                    m_fIgnoreEvents = true;
                    UiCtrl.SetCtrlListIndex(this.ComboMidiPortOut,0);
                    m_fIgnoreEvents = false;
                }
                if(SynthMgr.PortCount() < 1)
                {
                    return;
                }
                int iSynthNew = 0;
                int handlersave = SynthMgr.GetMidiHandler();
                SynthMgr.SetMidiStatusAtMost(midiStatus.midiOff);
                SynthMgr.SetMidiHandler(HANDLER_FILTER1);
                // A new port setup runs when the device differs from port 0's, when the device is
                // disabled, or when there is no synth.
                if(((SynthMgr.PortDevice(0) != iDevMidiOut) ||
                    SynthMgr.IsMidiOutDevDisabled(iDevMidiOut)) ||
                    (SynthMgr.SynthCount() == 0))
                {
                    if(SynthMgr.SynthCount() > 0)
                    {
                        SynthMgr.SetSynthFlag(0,SYNTH_FLAG_VSTIFX,false);
                    }
                    SynthMgr.PortAdd1(iDevMidiOut,null,-1,true);
                    iSynthNew = SynthMgr.ISynthFirstOfPort(0);
                    // A SoundFont synth is not kept on a device that is not a SoundFont device, so
                    // the result is dropped and SynthEnableSingleInstance(0) is tried instead.
                    if((((SynthMgr.SynthCount() > 0) && SynthMgr.SynthIsSfont(0)) && (!SFontUtil.IsSfontDev(SynthMgr.PortDevice(0)))))
                    {
                        iSynthNew =  - 1;
                    }
                
                    if(iSynthNew == -1)
                    {
                        if(SynthMgr.SynthCount() == 1)
                        {
                            SynthMgr.RemoveSynth(0, false);
                        }
                        if(SynthMgr.SynthEnableSingleInstance(0))
                        {
                            iSynthNew = 0;
                            SynthMgr.SetSynthFlag(0,SYNTH_FLAG_VSTIFX,false);
                            // For a disabled device, PORTFLAG_INDEV is cleared and a duplex test
                            // is run. If the device is still disabled after that, the port is
                            // removed and iSynthNew becomes -1.
                            if(SynthMgr.IsMidiOutDevDisabled(iDevMidiOut))
                            {
                                SynthMgr.SetPortFlag(0,PORTFLAG_INDEV,false);
                            }
                            SynthMgr.DuplexTest(FDT_UNIQUEMIDIOUT);
                            if(SynthMgr.IsMidiOutDevDisabled(iDevMidiOut))
                            {
                                SynthMgr.RemovePort(0,true);
                                iSynthNew =  - 1;
                            }
                        }
                        // Called with null arguments to reuse its handling. The flag is clear
                        // here, so it acts on the list's current selection and ends by calling
                        // EnableButtons.
                        SynthList_SelectedIndexChanged(null, null);
                        Core.InvalidateMixrPict();
                    }
                }
                // The default synth and the MIDI tracks follow iSynthNew, which stays 0 when port
                // 0 already used this device and had a synth.
                SynthMgr.SetDefaultSynth(iSynthNew);
                AssignAllMidiTracksToSynth(iSynthNew);
                SynthMgr.UpdateDefaultMidiHandler();
                SynthMgr.SetMidiHandler(handlersave);
                SynthMgr.UpdatePortFlags();
                // The combo is reselected from port 0's actual device under the flag, so it shows
                // the device now in effect, not the one clicked.
                m_fIgnoreEvents = true;
                UiCtrl.SetListIndexOfItemData(this.ComboMidiPortOut,SynthMgr.PortDevice(0));
                Met.UpdateDevice();
                m_fIgnoreEvents = false;
                EnableButtons();
            }
        }

        /// <summary>
        /// Makes the selected entry the only synth. A lone existing synth is removed after its
        /// tracks are unbound, then SynthEnableSingleInstance is called with the item data. On
        /// success, any cached VST is released and the MIDI tracks go to synth 0. The hourglass
        /// cursor is shown during the work.
        /// </summary>
        private void SynthList_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if(!m_fIgnoreEvents)
            {
                LogUtil1.LogControlClick(this.SynthList);
                VstEffect vsti;
                int key = UiCtrl.ItemDataOfSelectedIndex(this.SynthList);
                if(key >= 0)
                {
                    PageMgr.HourGlass(true);
                    if(SynthMgr.SynthCount() == 1)
                    {
                        AssignAllMidiTracksToSynth(-1);
                        SynthMgr.RemoveSynth(0, false);
                    }
                    bool singleInstance = SynthMgr.SynthEnableSingleInstance(key);
                    if(singleInstance)
                    {
                        vsti = m_pvsti;
                        if(vsti != null)
                        {
	                    	PageMgr.ReleaseComObject(vsti);
	                    	m_pvsti = null;
                        }
                        AssignAllMidiTracksToSynth(0);
                    }
                    PageMgr.HourGlass(false);
                }
            }
            // Runs even under the flag, so programmatic selections still refresh the buttons.
            EnableButtons();
        }

        /// <summary>
        /// Components are freed only when disposing. base.Dispose(true) runs in a finally block, so
        /// the base form is disposed even if m_DestroyComponents throws.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    m_DestroyComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Bits tested in ShowHide's flags argument.
        /// </summary>
        private const int VT_SHOW = 2;
        private const int VT_CLOSE = 64;
        /// <summary>
        /// Flags, formats and ids passed to SynthMgr, Wvm, PageMgr and Localize1. PROMPT_PLIBONLY
        /// and PROMPT_VSTIONLY share the value 1 but go to different prompts, and each is combined
        /// with PROMPT_FORLOAD by |.
        /// </summary>
        private const int MIDI_ENABLEDEVS = 5;
        private const int ILIBFORMAT_FULL = 18;
        private const int MOD_MIDIPORT = 1;
        /// <summary>
        /// Port flag bits used with SetPortFlag and GetPortFlag.
        /// </summary>
        private const int PORTFLAG_ELIMINATEFEEDBACK = 64;
        private const int PORTFLAG_INDEV = 2048;
        /// <summary>
        /// Synth flag bits used with GetSynthFlag and SetSynthFlag, VST_HANDLES_PANVOL included.
        /// </summary>
        private const int SYNTH_FLAG_TOOSLOWTOECHO = 1;
        private const int SYNTH_FLAG_VSTIFX = 2;
        private const int VST_HANDLES_PANVOL = 4;
        private const int IDC_CMDLOAD_PATCHLIB = 469;
        private const int PROMPT_PLIBONLY = 1;
        private const int PROMPT_SFONTONLY = 2;
        private const int PROMPT_VSTIONLY = 1;
        private const int PROMPT_FORLOAD = 256;
        private const int HANDLER_FILTER1 = 0;
        private const int FDT_UNIQUEMIDIOUT = 1048576;

        private System.Windows.Forms.TabControl TabCtrl;
        private System.Windows.Forms.TabPage TsVSTi;
        private System.Windows.Forms.TabPage TsMidiOutPort;
        private UiFrame1 FrameMidiOutProps
        ;
        private UiFrame1 FrameSelSynths
        ;
        private UiFrame1 FrameUpgrade
        ;
        private System.Windows.Forms.ComboBox WavePortOut;
        private System.Windows.Forms.ComboBox WavePortIn;
        private System.Windows.Forms.ComboBox ComboMidiPortIn;
        private System.Windows.Forms.ComboBox ComboMidiPortOut;
        private System.Windows.Forms.ListBox SynthList;
        private System.Windows.Forms.TextBox TextVstiName;
        private System.Windows.Forms.Button CmdAudioSubsystem;
        private System.Windows.Forms.Button CmdLoadPatchlibOrSoundfont;
        private System.Windows.Forms.Button CmdShowPatchlib;
        private System.Windows.Forms.Button CmdVstiProperties;
        private System.Windows.Forms.Button CmdLoadVsti;
        private System.Windows.Forms.Button CmdShowSupportedVSTis;
        private System.Windows.Forms.Button CmdTestMidiConn;
        private System.Windows.Forms.CheckBox CheckMidiThru;
        private System.Windows.Forms.CheckBox CheckEliminateFeedback;
        private System.Windows.Forms.CheckBox CheckVstiHandlesPanVol;
        private System.Windows.Forms.CheckBox CheckTooSlowToEcho;
        private System.Windows.Forms.Label LabelUpgrade;
        private System.Windows.Forms.Label LabelAudioOut;
        private System.Windows.Forms.Label LabelAudioIn;
        private System.Windows.Forms.Label LabelMidiIn;
        private System.Windows.Forms.Label LabelVstiDefn;
        private System.Windows.Forms.Label LabelCurVsti;
        private System.Windows.Forms.Label LabelLoadingVsti;
        private System.Windows.Forms.ToolTip ToolTip1;
        
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// True while code changes the controls itself. Change and click handlers check it and then
        /// skip writing to the managers.
        /// </summary>
        private bool m_fIgnoreEvents;
        /// <summary>
        /// Count of class items at the top of SynthList, set by FillSynths and used by
        /// ISynthSelected.
        /// </summary>
        private int m_cClassesInList;
        /// <summary>
        /// Static so Active() can find the open form. It is set when ShowHide shows the form and
        /// cleared when it closes it.
        /// </summary>
        private static Ports m_pformActive = null;
        /// <summary>
        /// The VST on port 0, cached for the VST-Instrument tab. It is released through
        /// PageMgr.ReleaseComObject when it no longer matches port 0 or when another synth is
        /// enabled from the list.
        /// </summary>
        private VstEffect m_pvsti;
	}

}
