/*
 * Implements a settings form for configuring synthesizers and their MIDI and audio ports. The form
 * lists MIDI Out ports, enabled MIDI In ports, audio in and out devices, and the synthesizers
 * bound to ports, and it turns user actions into calls on SynthMgr, Wvm and the registry helpers.
 * ShowHide opens and closes the form, and UpdateLists refills every list from the managers.
 * ShowStatus then fills the status box and records which control the connector lines should point
 * at, and OnPaint draws those lines. The shared flag m_fIgnoreEvents is raised around programmatic
 * list and checkbox changes so that the change handlers do not write those changes back to the
 * managers.
 */
using System;
using AsNative;
using AsBase;
using Microsoft.VisualC;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using IAddins;

namespace astudio
{
    public partial class ViewSynthsAddin : IAsEditForm
    {
        /// <summary>
        /// Designer-created controls; InitializeComponent builds them and places each one inside
        /// its UiFrame1 group.
        /// </summary>
        private UiFrame1 FrameSelSynth;
        private UiFrame1 FrameMidiPortOut;
        private UiFrame1 FrameMidiPortsIn;
        private UiFrame1 FrameSynthesizers;
        private UiFrame1 FrameAudioOut;
        private UiFrame1 FrameAudioIn;
        private UiFrame1 FrameMisc;
        private Button CmdLoadSoundFontFile;
        private Button CmdShowPatchLib;
        private Button CmdSetDefaultSynth;
        private Button CmdRemoveSynth;
        private Button CmdAddASynthesizer;
        private Button CmdAudioSubsystem;
        private Button CmdTestMidiConnections;
        private Button CmdMidiRoute;
        private Button CmdAssignAllTracks;
        private CheckBox CheckDefaultSynth;
        private CheckBox CheckTooSlowToEcho;
        private CheckBox CheckMsetupUseSingleMidiOut;
        private CheckBox CheckMidiThru;
        private CheckBox CheckVstiHandlesPanVol;
        private CheckBox CheckDisableForAsio;
        private CheckBox CheckEliminateFeedback;
        private TextBox TextStatus;
        private CheckedListBox MidiPortsIn;
        private ListBox MidiPortOut;
        private ListBox SynthList;
        private ComboBox AudioPortOut;
        private ComboBox AudioPortIn;
        private ListBox ListPatchLibs;
        private Label LabelTipLatency;
        private ToolTip ToolTip1;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The form that is currently shown, or null; ShowHide sets it on open and clears it on
        /// close, and Active returns it.
        /// </summary>
        private static ViewSynthsAddin m_pformActive = null;

        /// <summary>
        /// The control that the connector line leads to; ShowStatus sets it and SynthPortLineDraw
        /// reads it. It is null until the first ShowStatus call, and painting then takes the
        /// non-synth branch with a y of 0.
        /// </summary>
        private ListControl m_ctlDrawLineTo;
        /// <summary>
        /// While true, the selection and click handlers return early or skip their writes, so
        /// refills and forced selections are not treated as user edits.
        /// </summary>
        private bool m_fIgnoreEvents;
        /// <summary>
        /// Whether the song was already modified when the form opened; closing uses it to undo a
        /// modified mark that was raised only while the form was shown.
        /// </summary>
        private bool m_fSongModified;
        /// <summary>
        /// Form-relative y of the middle of the line's target control, found as the control's
        /// vertical midpoint plus the top of its frame.
        /// </summary>
        private int m_yCtlDrawLineTo;

        public ViewSynthsAddin()
        {
        // Stays false if either setup step throws, for example on out-of-memory, so the finally
        // block can release the form before the exception propagates.
        bool fInitialized = false;
        try
        {
            InitializeComponent();     // Required for Windows Form Designer support
            AfterConstructed();

            fInitialized = true;
        }
        finally
        {
            if (!fInitialized) // exceptions will include OutOfMem
            {
                // Calls the base Dispose directly, so cleanup for a half-built form does not
                // depend on this class's own Dispose override.
                base.Dispose(true);
            }
        }
        }

        private void DisposeComponents()
        {
            // The container exists only once InitializeComponent has started, hence the
            // null-conditional call.
            components?.Dispose();
        }

        /// <summary>
	    /// Required method for Designer support - do not modify 
	    /// the contents of this method with the code editor.
	    /// </summary>
	    private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.FrameSelSynth = new UiFrame1();
            this.CmdLoadSoundFontFile = new System.Windows.Forms.Button();
            this.CmdShowPatchLib = new System.Windows.Forms.Button();
            this.CmdSetDefaultSynth = new System.Windows.Forms.Button();
            this.CmdRemoveSynth = new System.Windows.Forms.Button();
            this.CheckDefaultSynth = new System.Windows.Forms.CheckBox();
            this.CheckTooSlowToEcho = new System.Windows.Forms.CheckBox();
            this.CmdAssignAllTracks = new System.Windows.Forms.Button();
            this.TextStatus = new System.Windows.Forms.TextBox();
            this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.CheckMsetupUseSingleMidiOut = new System.Windows.Forms.CheckBox();
            this.MidiPortOut = new System.Windows.Forms.ListBox();
            this.CmdAddASynthesizer = new System.Windows.Forms.Button();
            this.SynthList = new System.Windows.Forms.ListBox();
            this.AudioPortOut = new System.Windows.Forms.ComboBox();
            this.AudioPortIn = new System.Windows.Forms.ComboBox();
            this.CmdTestMidiConnections = new System.Windows.Forms.Button();
            this.CheckMidiThru = new System.Windows.Forms.CheckBox();
            this.CheckVstiHandlesPanVol = new System.Windows.Forms.CheckBox();
            this.CheckDisableForAsio = new System.Windows.Forms.CheckBox();
            this.CheckEliminateFeedback = new System.Windows.Forms.CheckBox();
            this.ListPatchLibs = new System.Windows.Forms.ListBox();
            this.FrameMidiPortOut = new UiFrame1();
            this.FrameMidiPortsIn = new UiFrame1();
            this.MidiPortsIn = new System.Windows.Forms.CheckedListBox();
            this.FrameSynthesizers = new UiFrame1();
            this.FrameAudioOut = new UiFrame1();
            this.FrameAudioIn = new UiFrame1();
            this.FrameMisc = new UiFrame1();
            this.CmdMidiRoute = new System.Windows.Forms.Button();
            this.CmdAudioSubsystem = new System.Windows.Forms.Button();
            this.LabelTipLatency = new System.Windows.Forms.Label();
            this.FrameSelSynth.SuspendLayout();
            this.FrameMidiPortOut.SuspendLayout();
            this.FrameMidiPortsIn.SuspendLayout();
            this.FrameSynthesizers.SuspendLayout();
            this.FrameAudioOut.SuspendLayout();
            this.FrameAudioIn.SuspendLayout();
            this.FrameMisc.SuspendLayout();
            this.SuspendLayout();
            // 
            // FrameMidiPortOut
            // 
            this.FrameMidiPortOut.Controls.Add(this.CheckMsetupUseSingleMidiOut);
            this.FrameMidiPortOut.Controls.Add(this.MidiPortOut);
            this.FrameMidiPortOut.Location = new System.Drawing.Point(7, 2);
            this.FrameMidiPortOut.Name = "FrameMidiPortOut";
            this.FrameMidiPortOut.Size = new System.Drawing.Size(212, 127);
            this.FrameMidiPortOut.TabIndex = 0;
            this.FrameMidiPortOut.TabStop = false;
            this.FrameMidiPortOut.Text = "MIDI Out devices";
            // 
            // MidiPortOut
            // 
            this.MidiPortOut.Location = new System.Drawing.Point(6, 16);
            this.MidiPortOut.Name = "MidiPortOut";
            this.MidiPortOut.Size = new System.Drawing.Size(200, 84);
            this.MidiPortOut.TabIndex = 0;
            this.ToolTip1.SetToolTip(this.MidiPortOut, "MIDI Out devices detected on your system");
            this.MidiPortOut.SelectedIndexChanged += new System.EventHandler(this.MidiPortOut_SelectedIndexChanged);
            this.MidiPortOut.Enter += new System.EventHandler(this.MidiPortOut_Enter);
            // 
            // CheckMsetupUseSingleMidiOut
            // 
            this.CheckMsetupUseSingleMidiOut.Location = new System.Drawing.Point(5, 101);
            this.CheckMsetupUseSingleMidiOut.Name = "CheckMsetupUseSingleMidiOut";
            this.CheckMsetupUseSingleMidiOut.Size = new System.Drawing.Size(171, 20);
            this.CheckMsetupUseSingleMidiOut.TabIndex = 1;
            this.CheckMsetupUseSingleMidiOut.Text = "All synthesizers use this device";
            this.ToolTip1.SetToolTip(this.CheckMsetupUseSingleMidiOut, "Set this if all tracks in your songs play to the same MIDI Out device.  It simpli" +
        "fies things");
            this.CheckMsetupUseSingleMidiOut.Click += new System.EventHandler(this.CheckMsetupUseSingleMidiOut_Click);
            // 
            // FrameMidiPortsIn
            // 
            this.FrameMidiPortsIn.Controls.Add(this.MidiPortsIn);
            this.FrameMidiPortsIn.Location = new System.Drawing.Point(7, 135);
            this.FrameMidiPortsIn.Name = "FrameMidiPortsIn";
            this.FrameMidiPortsIn.Size = new System.Drawing.Size(212, 88);
            this.FrameMidiPortsIn.TabIndex = 1;
            this.FrameMidiPortsIn.TabStop = false;
            this.FrameMidiPortsIn.Text = "Enabled MIDI In devices";
            // 
            // MidiPortsIn
            // 
            this.MidiPortsIn.CheckOnClick = true;
            this.MidiPortsIn.Location = new System.Drawing.Point(8, 16);
            this.MidiPortsIn.Name = "MidiPortsIn";
            this.MidiPortsIn.Size = new System.Drawing.Size(200, 56);
            this.MidiPortsIn.TabIndex = 0;
            this.MidiPortsIn.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.MidiPortsIn_ItemCheck);
            this.MidiPortsIn.SelectedIndexChanged += new System.EventHandler(this.MidiPortsIn_SelectedIndexChanged);
            this.MidiPortsIn.Enter += new System.EventHandler(this.MidiPortsIn_Enter);
            // 
            // FrameAudioOut
            // 
            this.FrameAudioOut.Controls.Add(this.AudioPortOut);
            this.FrameAudioOut.Location = new System.Drawing.Point(7, 224);
            this.FrameAudioOut.Name = "FrameAudioOut";
            this.FrameAudioOut.Size = new System.Drawing.Size(212, 45);
            this.FrameAudioOut.TabIndex = 2;
            this.FrameAudioOut.TabStop = false;
            this.FrameAudioOut.Text = "Audio Out device";
            // 
            // AudioPortOut
            // 
            this.AudioPortOut.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.AudioPortOut.Location = new System.Drawing.Point(6, 16);
            this.AudioPortOut.Name = "AudioPortOut";
            this.AudioPortOut.Size = new System.Drawing.Size(200, 21);
            this.AudioPortOut.TabIndex = 0;
            this.ToolTip1.SetToolTip(this.AudioPortOut, "Device used for playing Audio");
            this.AudioPortOut.SelectedIndexChanged += new System.EventHandler(this.AudioPortOut_SelectedIndexChanged);
            this.AudioPortOut.Enter += new System.EventHandler(this.AudioPortOut_Enter);
            // 
            // FrameAudioIn
            // 
            this.FrameAudioIn.Controls.Add(this.AudioPortIn);
            this.FrameAudioIn.Location = new System.Drawing.Point(7, 273);
            this.FrameAudioIn.Name = "FrameAudioIn";
            this.FrameAudioIn.Size = new System.Drawing.Size(212, 45);
            this.FrameAudioIn.TabIndex = 3;
            this.FrameAudioIn.TabStop = false;
            this.FrameAudioIn.Text = "Default Audio In device";
            // 
            // AudioPortIn
            // 
            this.AudioPortIn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.AudioPortIn.Location = new System.Drawing.Point(6, 16);
            this.AudioPortIn.Name = "AudioPortIn";
            this.AudioPortIn.Size = new System.Drawing.Size(200, 21);
            this.AudioPortIn.TabIndex = 0;
            this.ToolTip1.SetToolTip(this.AudioPortIn, "Default device used for recording Audio");
            this.AudioPortIn.SelectedIndexChanged += new System.EventHandler(this.AudioPortIn_SelectedIndexChanged);
            this.AudioPortIn.Enter += new System.EventHandler(this.AudioPortIn_Enter);
            // 
            // FrameSynthesizers
            // 
            this.FrameSynthesizers.Controls.Add(this.CmdAddASynthesizer);
            this.FrameSynthesizers.Controls.Add(this.SynthList);
            this.FrameSynthesizers.Location = new System.Drawing.Point(253, 2);
            this.FrameSynthesizers.Name = "FrameSynthesizers";
            this.FrameSynthesizers.Size = new System.Drawing.Size(250, 123);
            this.FrameSynthesizers.TabIndex = 5;
            this.FrameSynthesizers.TabStop = false;
            this.FrameSynthesizers.Text = "Synthesizers";
            // 
            // CmdAddASynthesizer
            // 
            this.CmdAddASynthesizer.Location = new System.Drawing.Point(6, 90);
            this.CmdAddASynthesizer.Name = "CmdAddASynthesizer";
            this.CmdAddASynthesizer.Size = new System.Drawing.Size(235, 27);
            this.CmdAddASynthesizer.TabIndex = 1;
            this.CmdAddASynthesizer.Text = "Add a Synthesizer...";
            this.CmdAddASynthesizer.UseVisualStyleBackColor = true;
            this.ToolTip1.SetToolTip(this.CmdAddASynthesizer, "Adds a synthesizer to the selected MIDI device, creating a new patch library for" +
        " that synthesizer");
            this.CmdAddASynthesizer.Click += new System.EventHandler(this.CmdAddASynthesizer_Click);
            // 
            // SynthList
            // 
            this.SynthList.Location = new System.Drawing.Point(6, 15);
            this.SynthList.Name = "SynthList";
            this.SynthList.Size = new System.Drawing.Size(235, 69);
            this.SynthList.TabIndex = 0;
            this.ToolTip1.SetToolTip(this.SynthList, "Patch libraries that describe synthesizers attached to MIDI Out devices on your " +
        "system");
            this.SynthList.SelectedIndexChanged += new System.EventHandler(this.SynthList_SelectedIndexChanged);
            this.SynthList.Enter += new System.EventHandler(this.SynthList_Enter);
            // 
            // FrameSelSynth
            // 
            this.FrameSelSynth.Controls.Add(this.CheckDefaultSynth);
            this.FrameSelSynth.Controls.Add(this.CheckTooSlowToEcho);
            this.FrameSelSynth.Controls.Add(this.CmdSetDefaultSynth);
            this.FrameSelSynth.Controls.Add(this.CmdShowPatchLib);
            this.FrameSelSynth.Controls.Add(this.CmdAssignAllTracks);
            this.FrameSelSynth.Controls.Add(this.CmdRemoveSynth);
            this.FrameSelSynth.Controls.Add(this.CmdLoadSoundFontFile);
            this.FrameSelSynth.Location = new System.Drawing.Point(253, 135);
            this.FrameSelSynth.Name = "FrameSelSynth";
            this.FrameSelSynth.Size = new System.Drawing.Size(250, 183);
            this.FrameSelSynth.TabIndex = 6;
            this.FrameSelSynth.TabStop = false;
            this.FrameSelSynth.Text = "Selected Synthesizer";
            // 
            // CheckDefaultSynth
            // 
            this.CheckDefaultSynth.Location = new System.Drawing.Point(8, 16);
            this.CheckDefaultSynth.Name = "CheckDefaultSynth";
            this.CheckDefaultSynth.Size = new System.Drawing.Size(240, 20);
            this.CheckDefaultSynth.TabIndex = 0;
            this.CheckDefaultSynth.Text = "Default synthesizer";
            this.ToolTip1.SetToolTip(this.CheckDefaultSynth, "When checked, new tracks are assigned to this synthesizer");
            this.CheckDefaultSynth.Visible = false;
            this.CheckDefaultSynth.Click += new System.EventHandler(this.CheckDefaultSynth_Click);
            // 
            // CheckTooSlowToEcho
            // 
            this.CheckTooSlowToEcho.Location = new System.Drawing.Point(8, 36);
            this.CheckTooSlowToEcho.Name = "CheckTooSlowToEcho";
            this.CheckTooSlowToEcho.Size = new System.Drawing.Size(240, 20);
            this.CheckTooSlowToEcho.TabIndex = 0;
            this.CheckTooSlowToEcho.Text = "Synth is too slow to echo incoming events";
            this.ToolTip1.SetToolTip(this.CheckTooSlowToEcho, "When checked, if active track is assigned to this synthesizer, when recording fr" +
        "om MIDI keyboard, keyboard will generate sound rather then this slow synthesizer" +
        "");
            this.CheckTooSlowToEcho.Click += new System.EventHandler(this.CheckTooSlowToEcho_Click);
            // 
            // CmdSetDefaultSynth
            // 
            this.CmdSetDefaultSynth.Enabled = false;
            this.CmdSetDefaultSynth.Location = new System.Drawing.Point(8, 59);
            this.CmdSetDefaultSynth.Name = "CmdSetDefaultSynth";
            this.CmdSetDefaultSynth.Size = new System.Drawing.Size(235, 22);
            this.CmdSetDefaultSynth.TabIndex = 1;
            this.CmdSetDefaultSynth.Text = "Set Default Synth, Bank...";
            this.CmdSetDefaultSynth.UseVisualStyleBackColor = true;
            this.ToolTip1.SetToolTip(this.CmdSetDefaultSynth, "Select the synthesizer, MIDI bank and MIDI program to use when creating new track" +
        "s");
            this.CmdSetDefaultSynth.Click += new System.EventHandler(this.CmdSetDefaultSynth_Click);
            // 
            // CmdShowPatchLib
            // 
            this.CmdShowPatchLib.Enabled = false;
            this.CmdShowPatchLib.Location = new System.Drawing.Point(8, 83);
            this.CmdShowPatchLib.Name = "CmdShowPatchLib";
            this.CmdShowPatchLib.Size = new System.Drawing.Size(235, 22);
            this.CmdShowPatchLib.TabIndex = 1;
            this.CmdShowPatchLib.Text = "Show Patch Library...";
            this.CmdShowPatchLib.UseVisualStyleBackColor = true;
            this.ToolTip1.SetToolTip(this.CmdShowPatchLib, "Displays the contents of the patch library for the selected Synthesizer");
            this.CmdShowPatchLib.Click += new System.EventHandler(this.CmdShowPatchLib_Click);
            // 
            // CmdAssignAllTracks
            // 
            this.CmdAssignAllTracks.Location = new System.Drawing.Point(8, 107);
            this.CmdAssignAllTracks.Name = "CmdAssignAllTracks";
            this.CmdAssignAllTracks.Size = new System.Drawing.Size(235, 22);
            this.CmdAssignAllTracks.TabIndex = 0;
            this.CmdAssignAllTracks.Text = "Assign all tracks to this synth";
            this.CmdAssignAllTracks.UseVisualStyleBackColor = true;
            this.ToolTip1.SetToolTip(this.CmdAssignAllTracks, "Assign all tracks in the current song to be played on this synthesizer");
            this.CmdAssignAllTracks.Click += new System.EventHandler(this.CmdAssignAllTracks_Click);
            // 
            // CmdRemoveSynth
            // 
            this.CmdRemoveSynth.Location = new System.Drawing.Point(8, 131);
            this.CmdRemoveSynth.Name = "CmdRemoveSynth";
            this.CmdRemoveSynth.Size = new System.Drawing.Size(235, 22);
            this.CmdRemoveSynth.TabIndex = 2;
            this.CmdRemoveSynth.Text = "Remove Synthesizer";
            this.CmdRemoveSynth.UseVisualStyleBackColor = true;
            this.ToolTip1.SetToolTip(this.CmdRemoveSynth, "Removes a synthesizers from this configuration");
            this.CmdRemoveSynth.Click += new System.EventHandler(this.CmdRemoveSynth_Click);
            // 
            // CmdLoadSoundFontFile
            // 
            this.CmdLoadSoundFontFile.Location = new System.Drawing.Point(8, 155);
            this.CmdLoadSoundFontFile.Name = "CmdLoadSoundFontFile";
            this.CmdLoadSoundFontFile.Size = new System.Drawing.Size(235, 22);
            this.CmdLoadSoundFontFile.TabIndex = 3;
            this.CmdLoadSoundFontFile.Text = "Load SoundFont...";
            this.ToolTip1.SetToolTip(this.CmdLoadSoundFontFile, "Loads a SoundFont file into the selected SoundCard");
            this.CmdLoadSoundFontFile.Visible = false;
            this.CmdLoadSoundFontFile.UseVisualStyleBackColor = true;
            this.CmdLoadSoundFontFile.Click += new System.EventHandler(this.CmdLoadSoundFontFile_Click);
            // 
            // FrameMisc
            // 
            this.FrameMisc.Controls.Add(this.CmdMidiRoute);
            this.FrameMisc.Controls.Add(this.ListPatchLibs);
            this.FrameMisc.Controls.Add(this.CheckDisableForAsio);
            this.FrameMisc.Controls.Add(this.CheckEliminateFeedback);
            this.FrameMisc.Controls.Add(this.CheckMidiThru);
            this.FrameMisc.Controls.Add(this.CheckVstiHandlesPanVol);
            this.FrameMisc.Controls.Add(this.CmdAudioSubsystem);
            this.FrameMisc.Controls.Add(this.CmdTestMidiConnections);
            this.FrameMisc.Controls.Add(this.LabelTipLatency);
            this.FrameMisc.Location = new System.Drawing.Point(515, 2);
            this.FrameMisc.Name = "FrameMisc";
            this.FrameMisc.Size = new System.Drawing.Size(359, 316);
            this.FrameMisc.TabIndex = 7;
            this.FrameMisc.TabStop = false;
            // 
            // CmdMidiRoute
            // 
            this.CmdMidiRoute.Location = new System.Drawing.Point(4, 146);
            this.CmdMidiRoute.Name = "CmdMidiRoute";
            this.CmdMidiRoute.Size = new System.Drawing.Size(265, 22);
            this.CmdMidiRoute.TabIndex = 9;
            this.CmdMidiRoute.Text = "Edit MIDI Routing for this song...";
            this.CmdMidiRoute.UseVisualStyleBackColor = true;
            this.CmdMidiRoute.Click += new System.EventHandler(this.CmdMidiRoute_Click);
            // 
            // CmdAudioSubsystem
            // 
            this.CmdAudioSubsystem.Location = new System.Drawing.Point(4, 168);
            this.CmdAudioSubsystem.Name = "CmdAudioSubsystem";
            this.CmdAudioSubsystem.Size = new System.Drawing.Size(265, 22);
            this.CmdAudioSubsystem.TabIndex = 5;
            this.CmdAudioSubsystem.Text = "ASIO, VST, DirectX Effects plugins...";
            this.CmdAudioSubsystem.UseVisualStyleBackColor = true;
            this.CmdAudioSubsystem.Click += new System.EventHandler(this.CmdAudioSubsystem_Click);
            // 
            // CmdTestMidiConnections
            // 
            this.CmdTestMidiConnections.Location = new System.Drawing.Point(4, 190);
            this.CmdTestMidiConnections.Name = "CmdTestMidiConnections";
            this.CmdTestMidiConnections.Size = new System.Drawing.Size(265, 22);
            this.CmdTestMidiConnections.TabIndex = 6;
            this.CmdTestMidiConnections.Text = "Test MIDI Connections...";
            this.CmdTestMidiConnections.UseVisualStyleBackColor = true;
            this.ToolTip1.SetToolTip(this.CmdTestMidiConnections, "Test all MIDI In and Out devices");
            this.CmdTestMidiConnections.Click += new System.EventHandler(this.CmdTestMidiConnections_Click);
            // 
            // CheckMidiThru
            // 
            this.CheckMidiThru.Location = new System.Drawing.Point(6, 104);
            this.CheckMidiThru.Name = "CheckMidiThru";
            this.CheckMidiThru.Size = new System.Drawing.Size(284, 20);
            this.CheckMidiThru.TabIndex = 3;
            this.CheckMidiThru.Text = "MIDI Thru enabled for selected MIDI Out device";
            this.ToolTip1.SetToolTip(this.CheckMidiThru, "When set, MIDI events received from the MIDI In device are sent to this MIDI Out " +
        "device");
            this.CheckMidiThru.Click += new System.EventHandler(this.CheckMidiThru_Click);
            // 
            // CheckVstiHandlesPanVol
            // 
            this.CheckVstiHandlesPanVol.Location = new System.Drawing.Point(6, 124);
            this.CheckVstiHandlesPanVol.Name = "CheckVstiHandlesPanVol";
            this.CheckVstiHandlesPanVol.Size = new System.Drawing.Size(284, 20);
            this.CheckVstiHandlesPanVol.TabIndex = 3;
            this.CheckVstiHandlesPanVol.Text = "This VSTi responds to MIDI Pan and Vol events";
            this.ToolTip1.SetToolTip(this.CheckVstiHandlesPanVol, "When not set, Anvil Studio uses the track\'s balance and volume controls to adjust" +
        " the track\'s audio volume.");
            this.CheckVstiHandlesPanVol.Click += new System.EventHandler(this.CheckVstiHandlesPanVol_Click);
            // 
            // CheckDisableForAsio
            // 
            this.CheckDisableForAsio.Location = new System.Drawing.Point(6, 64);
            this.CheckDisableForAsio.Name = "CheckDisableForAsio";
            this.CheckDisableForAsio.Size = new System.Drawing.Size(284, 20);
            this.CheckDisableForAsio.TabIndex = 1;
            this.CheckDisableForAsio.Text = "Disable selected MIDI Out device when ASIO is active";
            this.ToolTip1.SetToolTip(this.CheckDisableForAsio, "Set this for Software Synthesizers that cannot share audio hardware with ASIO Dri" +
        "vers");
            this.CheckDisableForAsio.Click += new System.EventHandler(this.CheckDisableForAsio_Click);
            // 
            // CheckEliminateFeedback
            // 
            this.CheckEliminateFeedback.Location = new System.Drawing.Point(6, 84);
            this.CheckEliminateFeedback.Name = "CheckEliminateFeedback";
            this.CheckEliminateFeedback.Size = new System.Drawing.Size(284, 20);
            this.CheckEliminateFeedback.TabIndex = 4;
            this.CheckEliminateFeedback.Text = "Eliminate Feedback for selected MIDI Out device";
            this.ToolTip1.SetToolTip(this.CheckEliminateFeedback, "Use this if MIDI devices are connected in a circular loop");
            this.CheckEliminateFeedback.Click += new System.EventHandler(this.CheckEliminateFeedback_Click);
            // 
            // ListPatchLibs
            // 
            this.ListPatchLibs.Enabled = false;
            this.ListPatchLibs.Location = new System.Drawing.Point(6, 15);
            this.ListPatchLibs.Name = "ListPatchLibs";
            this.ListPatchLibs.Size = new System.Drawing.Size(263, 43);
            this.ListPatchLibs.TabIndex = 0;
            this.ListPatchLibs.TabStop = false;
            this.ToolTip1.SetToolTip(this.ListPatchLibs, "Patch libraries that describe synthesizers attached to MIDI Out devices on your s" +
        "ystem");
            // 
            // LabelTipLatency
            // 
            this.LabelTipLatency.Location = new System.Drawing.Point(3, 221);
            this.LabelTipLatency.Name = "LabelTipLatency";
            this.LabelTipLatency.Size = new System.Drawing.Size(252, 50);
            this.LabelTipLatency.TabIndex = 8;
            this.LabelTipLatency.Text = "Select the View / Latency menu to analyze or change device latency values";
            // 
            // TextStatus
            // 
            this.TextStatus.Location = new System.Drawing.Point(7, 324);
            this.TextStatus.Multiline = true;
            this.TextStatus.Name = "TextStatus";
            this.TextStatus.ReadOnly = true;
            this.TextStatus.Size = new System.Drawing.Size(788, 88);
            this.TextStatus.TabIndex = 4;
            this.TextStatus.TabStop = false;
            this.TextStatus.Visible = false;
            // 
            // ViewSynthsAddin
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(767, 425);
            this.ControlBox = false;
            this.Controls.Add(this.FrameMidiPortOut);
            this.Controls.Add(this.FrameMidiPortsIn);
            this.Controls.Add(this.FrameAudioOut);
            this.Controls.Add(this.FrameAudioIn);
            this.Controls.Add(this.FrameSynthesizers); 
            this.Controls.Add(this.FrameSelSynth);
            this.Controls.Add(this.FrameMisc);
            this.Controls.Add(this.TextStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ViewSynthsAddin";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.FrameSelSynth.ResumeLayout(false);
            this.FrameMidiPortOut.ResumeLayout(false);
            this.FrameMidiPortsIn.ResumeLayout(false);
            this.FrameSynthesizers.ResumeLayout(false);
            this.FrameAudioOut.ResumeLayout(false);
            this.FrameAudioIn.ResumeLayout(false);
            this.FrameMisc.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        // *** IAsEditForm methods ***

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool ShowHide(int flags)
        {
            // When bit 2 of flags is set, the form is prepared and shown. When bit 64 is set, it
            // is torn down (see below). If both bits are set, it is shown and then closed in the
            // same call.
            if ((flags & 2) != 0)
            {
                Rtas.CloseMix();

                // Takes a snapshot of the song's modified state so that changes made through this
                // form can be tracked when it closes.
                m_fSongModified = false;
                if (g.Seq != null)
                {
                    m_fSongModified = SeqMgr.IsSeqModified();
                }

                int iSynth;
                int cnt = SynthMgr.MidiOutNonMapperDeviceCount();
                // The single-device checkbox is shown only when there are at least two non-mapper
                // MIDI Out devices to choose between.
                bool fNonMapper = (cnt > 1) ? true : false;
                CheckMsetupUseSingleMidiOut.Visible = fNonMapper;

                // Events are suppressed so that setting the checkbox from register bit 88 does not
                // run CheckMsetupUseSingleMidiOut_Click and rebuild the ports.
                m_fIgnoreEvents = true;
                UiCtrl.SetCheckBox(CheckMsetupUseSingleMidiOut, RegUtilAs.TestRegBit(88));

                // UpdateLists also sets the flag and always clears it on exit, so the following
                // assignment only makes that state explicit.
                UpdateLists();
                m_fIgnoreEvents = false;
                iSynth = SynthMgr.GetDefaultSynth();
                // Runs with events enabled, so selecting the default synth triggers
                // SynthList_SelectedIndexChanged, which aligns the port list and status.
                UiCtrl.SetListIndexOfItemData(SynthList, iSynth);

                m_pformActive = this;

                Show();

                // Called after Show so that the status box and the connector line reflect the
                // synth selection that was just made.
                ShowStatus(SynthList);

            }
            if ((flags & 64) != 0)
            {
                m_pformActive = null;

                SynthMgr.LogSynths();

                // If the song was clean on open but is modified now, the flag is reset, so editing
                // device settings alone does not mark the song as changed.
                if ((g.Seq != null) &&
                    !m_fSongModified && SeqMgr.IsSeqModified())
                {
                    SeqMgr.SetSeqModifiedTo(false);
                }

                Hide();

                Rtas.OpenMix();
                Close();
            }
            // Both branches run independently, and the result is always true.
            return true;
        }

        public override void Resized()
        {
            // Stretches TextStatus and FrameMisc toward the right edge with a 10-pixel margin and
            // a 100-pixel floor. Example: at a client width of 767, with TextStatus.Left 7, the
            // width is 750; with FrameMisc.Left 515, it is 242. At a client width of 600,
            // FrameMisc gets 75, which is clamped to 100.
            int cx;
            int cxClient = UiCtrl.ClientWidth(this);

            cx = (cxClient - TextStatus.Left) - 10;
            if (cx < 100)
            {
                cx = 100;
            }
            UiCtrl.SetCtrlWidth(TextStatus, cx);

            cx = (cxClient - FrameMisc.Left) - 10;
            if (cx < 100)
            {
                cx = 100;
            }
            UiCtrl.SetCtrlWidth(FrameMisc, cx);
        }

        // *** end of IAsEditForm methods ***

        [return: MarshalAs(UnmanagedType.U1)]
        public bool NoMidiOutPort()
        {
            // Port 0's device is -1 when no MIDI Out port exists. In that case the user is warned
            // and true is returned, so a caller can stop before adding a synth.
            if (SynthMgr.PortDevice(0) == -1)
            {
                ErrMgr.MsgWarning0("You can't add a synthesizer because this computer has no MIDI Output ports.");
                return true;
            }
            return false;
        }

        public void ShowMidiInDevProperties(int iDev)
        {
            // Passing -1 leaves the text empty, and StatusShow then hides the status box.
            string str = "";
            if (iDev != -1)
            {
                string strName = SynthMgr.MidiNameIn(iDev);
                str = "Device Name:  " + strName + "\r\n";

                int dxcaps = 0;
                SynthMgr.MidiDevPropInInt(iDev, midiDeviceProp.dwOptions, ref dxcaps);
            }
            StatusShow(str);
        }

        public void ShowWaveOutDevProperties(int iDev)
        {
            string str = "";
            if (iDev != -1)
            {
                str = "Device Name:  " + Wvm.WaveNameOut(iDev);
                // The name gets the prefix "ASIO " whenever AsioUtl reports a driver other than
                // -1.
                if (AsioUtl.DriverAsio() != -1)
                {
                    str = "ASIO " + str;
                }
            }
            StatusShow(str);
        }

        public void ShowWaveInDevProperties(int iDev)
        {
            string str = "";
            if (iDev != -1)
            {
                str = "Device Name:  " + Wvm.WaveNameIn(iDev);
                if (AsioUtl.DriverAsio() != -1)
                {
                    str = "ASIO " + str;
                }
            }
            StatusShow(str);
        }

        public void StatusShow(string str)
        {
            TextStatus.Text = str;
            // A null or empty string hides the box rather than showing an empty panel.
            bool fVisible = !String.IsNullOrEmpty(str);
            TextStatus.Visible = fVisible;
            if (fVisible)
            {
                // Moves the caret to the start, so a long multi-line message is shown from its
                // first line.
                TextStatus.Select(0, 0); // scroll to beginning
            }
        }

        /// <summary>
        /// Brings every checkbox and button in line with the selected port and synth. The caller's
        /// m_fIgnoreEvents value is saved and restored so that nested use inside UpdateLists leaves
        /// the flag raised.
        /// </summary>
        public void EnableButtons()
        {
            int iSyn;
            bool fEnable;
            int iPort;
            IAddins.ISynth pSynth;
            bool fSoundFont;
            bool fCanAddSynth;

            bool fIgnoreSave = m_fIgnoreEvents;

            iPort = IPortSelected();
            iSyn = ISynthSelected();

            // Raised while checkboxes are set programmatically, so their click handlers do not
            // write the values back to the managers.
            m_fIgnoreEvents = true;

            CmdLoadSoundFontFile.Visible = SynthMgr.SynthIsSfont(iSyn);

            SetShowPatchLibText(iSyn);

            // Synth-dependent controls are shown and enabled only when a synth is selected (index
            // 0 or higher).
            fEnable = (iSyn < 0 ? false : true);
            if (fEnable)
            {
                bool f = (iSyn == SynthMgr.GetDefaultSynth());
                UiCtrl.SetCheckBox(CheckDefaultSynth, f);

                UiCtrl.SetCheckBox(CheckTooSlowToEcho,
                                         SynthMgr.GetSynthFlag(iSyn, (int)synthflag.SYNTHFLAG_CANT_ECHO_IN));
            }
            CheckDefaultSynth.Visible = fEnable;
            CheckTooSlowToEcho.Visible = fEnable;
            CheckTooSlowToEcho.Enabled = fEnable;

            CmdAssignAllTracks.Enabled = fEnable;
            CmdSetDefaultSynth.Enabled = fEnable;
            CmdShowPatchLib.Enabled = fEnable;

            fSoundFont = false;
            pSynth = SynthMgr.SynthOfIndex(iSyn);
            if ((pSynth != null) && (pSynth.BankCount() == 1))
            {
                fSoundFont = SynthMgr.GetBankName(pSynth, 0) == "Gen Midi";
            }

            fCanAddSynth = (iSyn < 0 ? false : true);
            CmdRemoveSynth.Enabled = fCanAddSynth;

            // The ASIO checkbox is set even when no port is selected (iPort of -1). It is hidden
            // in that case, because fEnable stays false.
            UiCtrl.SetCheckBox(CheckDisableForAsio,
                                    SynthMgr.GetPortFlag(iPort, (int)portflag.MIDIPORT_OUT_DISABLE_FOR_ASIO));

            fEnable = false;
            if (iPort >= 0)
            {
                fEnable = true;
                UiCtrl.SetCheckBox(CheckMidiThru, false);
                if (SynthMgr.PortMidiThru(iPort))
                {
                    UiCtrl.SetCheckBox(CheckMidiThru, true);
                }
                UiCtrl.SetCheckBox(CheckEliminateFeedback, false);
                if (SynthMgr.GetPortFlag(iPort, (int)portflag.MIDIPORT_OUT_ELIMINATE_FEEDBACK))
                {
                    UiCtrl.SetCheckBox(CheckEliminateFeedback, true);
                }
            }
            // Visibility narrows step by step. The ASIO checkbox needs a selected port.
            // Eliminate-feedback also needs a port that is not an internal synth. MIDI Thru also
            // needs no MIDI routings to be defined.
            CheckDisableForAsio.Visible = fEnable;

            if (fEnable)
            {
                fEnable = (SynthMgr.PortIsInternalSynth(iPort)) ? false : true;
            }
            CheckEliminateFeedback.Visible = fEnable;

            if (fEnable)
            {
                fEnable = (MidiRoute.HasMidiRoutings()) ? false : true;
            }
            CheckMidiThru.Visible = fEnable;

            CheckVstiHandlesPanVol.Visible = DXUtil.SynthIsVsti(iSyn);
            if (iSyn >= 0)
            {
                // The checkbox is checked when the VSTi pan/volume flag is clear.
                // CheckVstiHandlesPanVol_Click stores the inverse of the checkbox, so the two stay
                // consistent over a round trip.
                int bDontPanVol = (!SynthMgr.GetSynthFlag(iSyn, (int)synthflag.SYNTHFLAG_VSTI_HANDLES_PANVOL)) ? 1 : 0;
                UiCtrl.SetCheckBox(CheckVstiHandlesPanVol, bDontPanVol != 0);
            }

            m_fIgnoreEvents = fIgnoreSave;
        }

        protected override void OnPaint(PaintEventArgs epaint)
        {
            // The base paint runs first, so the connector lines are drawn on top of the form's
            // background.
            base.OnPaint(epaint);
            SynthPortLineDraw(epaint);
        }

        public static ViewSynthsAddin Active()
        {
            return m_pformActive;
        }

        /// <summary>
        /// Rebuilds every list from the manager state, with events suppressed throughout. The synth
        /// list must be filled before the port selection is aligned, because that step reads the
        /// selected synth.
        /// </summary>
        public void UpdateLists()
        {
            m_fIgnoreEvents = true;
            LogUtil1.LogEntryCoded(126);  // 8.7.0 A18

            int iPort;
            int synthFlags = 0;
            // When register bit 88 is set, the MIDI Out list is filled with the
            // MIDIPORT_OUT_DEVIDS flag, and IPortSelected then maps each item from a device to a
            // port.
            if (RegUtilAs.TestRegBit(88))
            {
                synthFlags = (int)portflag.MIDIPORT_OUT_DEVIDS;  // flag for List
            }
            SynthMgr.FillMidiPortOutList(MidiPortOut, synthFlags);
            FillSynthAndPatchLibList();
            SetMidiOutPortSelectedItemToSynthsPort(ISynthSelected());

            SynthMgr.FillMidiPortInList(MidiPortsIn, (int)portflag.MIDIPORT_IN_REALTIME);
            // Ticks each MIDI In entry according to whether its device id is enabled. The check
            // for an empty list comes first, so nothing runs when there are no inputs.
            iPort = 0;
            if (iPort < MidiPortsIn.Items.Count)
            {
                do
                {
                    bool bEnabled = SynthMgr.IsMidiInDevIdEnabled(UiCtrl.ItemDataOfIndex(MidiPortsIn, iPort));
                    MidiPortsIn.SetItemChecked(iPort, bEnabled);
                    iPort += 1;
                } while (iPort < MidiPortsIn.Items.Count);
            }

            Wvm.FillWavePortInCombo(AudioPortIn, 0);
            Wvm.FillWavePortOutCombo(AudioPortOut, 0);

            // Runs while the flag is still true; EnableButtons saves and restores it, and then the
            // line below clears it whatever its earlier value was.
            EnableButtons();

            m_fIgnoreEvents = false;
        }

        private void AfterConstructed()
        {
            Color formClr = g.Core.BackColor;
            BackColor = formClr;

            // The status box's color comes from registry color -2, independent of the form's back
            // color.
            Color clr = RegUtilAs1.GetRegColor(-2); 
            TextStatus.BackColor = clr;

            LocalizeGen.LocalizeForm(this);

            // No connector target is set yet; ShowStatus provides one when the form opens.
            m_ctlDrawLineTo = null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        bool MidiPortOutHoldsDevids()
        {
            // Tests bit 2 of the integer stored in the list's Tag. When it is set, item data holds
            // device ids instead of port indexes.
            return (((int)MidiPortOut.Tag >> 2) & 1) != 0;
        }

        int IPortSelected()
        {
            // Returns -1 when nothing is selected. Otherwise it returns the item data, converted
            // from a device id to a port index when the list holds device ids.
            int iPort = -1;

            int ii = MidiPortOut.SelectedIndex;
            if (ii >= 0)
            {
                iPort = UiCtrl.ItemDataOfIndex(MidiPortOut, ii);
                if (MidiPortOutHoldsDevids())
                {
                    iPort = SynthMgr.PortOfDevice(iPort);
                }
            }
            return iPort;
        }

        int ISynthSelected()
        {
            // An empty list gives -1. Otherwise the item data is returned, which
            // FillSynthAndPatchLibList sets to the synth index, not the list position.
            if (UiCtrl.ListCount(SynthList) < 1)
            {
                return -1;
            }
            return UiCtrl.ItemDataOfSelectedIndex(SynthList);
        }

        /// <summary>
        /// Records lc as the connector target, works out the target's form y, and fills the status
        /// box for that kind of control, then repaints and refreshes the buttons.
        /// </summary>
        void ShowStatus(ListControl lc)
        { 
            string strT = null;
            m_ctlDrawLineTo = lc;

            int ii = lc.SelectedIndex;
            int iId = -1;
            if (ii >= 0)
            {
                iId = UiCtrl.ItemDataOfIndex(lc, ii);
            }
            // Top and Bottom are relative to the control's frame, so each branch adds its frame's
            // Top to convert the midpoint into form coordinates.
            m_yCtlDrawLineTo = (lc.Top + lc.Bottom) / 2;

            if (lc == MidiPortsIn)
            {
                m_yCtlDrawLineTo += FrameMidiPortsIn.Top;

                ShowMidiInDevProperties(iId);
            }
            else if (lc == AudioPortOut)
            {
                m_yCtlDrawLineTo += FrameAudioOut.Top;

                int iWaveOut;
                iWaveOut = Wvm.WaveDevIdOut();
                // Re-syncs the combo to the actual wave-out device, with events off, when it
                // differs and is a valid index. The status still describes iId, the device that
                // was selected on entry.
                if ((iWaveOut != iId) && (iWaveOut < AudioPortOut.Items.Count))
                {
                    bool fSave = m_fIgnoreEvents;
                    m_fIgnoreEvents = true;
                    AudioPortOut.SelectedIndex = iWaveOut;
                    m_fIgnoreEvents = fSave;
                }
                ShowWaveOutDevProperties(iId);
            }
            else if (lc == AudioPortIn)
            {
                m_yCtlDrawLineTo += FrameAudioIn.Top;
                ShowWaveInDevProperties(iId);
            }
            else if (lc == SynthList)
            {
                // When a synth is selected, the text names its kind (mapper, internal, or
                // external), adds its properties or the port name for non-VSTi ports, its
                // patch-library folder, and the tracks that use its port.
                if (0 <= iId)
                {
                    // For SynthList, SynthPortLineDraw takes its y from YOfSynth, so this value is
                    // not used for the connector line.
                    m_yCtlDrawLineTo += FrameSelSynth.Top;
                    int iPort = SynthMgr.PortOfSynth(iId);
                    IAddins.ISynth pSynth = SynthMgr.SynthOfIndex(iId);
                    strT = GetSynthName(iId);
                    if (!DXUtil.PortIsVstI(iPort))
                    {
                        if (SynthMgr.PortIsMapper(iPort))
                        {
                            strT = strT + " routes MIDI events to multiple ports";
                        }
                        else if (SynthMgr.PortIsInternalSynth(iPort))
                        {
                            strT = strT + " is a synthesizer built into the sound card";
                        }
                        else
                        {
                            strT = strT + " is an external synthesizer connected to the MIDI Out Port";
                        }

                        String strProps = SynthMgr.SynthProps(iId);
                        if (String.IsNullOrEmpty(strProps))
                        {
                            strProps = SynthMgr.PortName(iPort);
                        }
                        strT = strT + ":  " + strProps;
                    }
                    if (pSynth != null)
                    {
                        String strPL = pSynth.Path;
                        if (!String.IsNullOrEmpty(strPL))
                        {
                            String strFol = ShellUtil.FriendlyFolderName(strPL);
                            strT = strT + "\r\n" + "Loaded from patch library: " + strFol;
                        }
                    }
                    String strMsg = SynthMgr.MsgTracksOfPortOrSynth(iPort);
                    if (!String.IsNullOrEmpty(strMsg))
                    {
                        strT = strT + "\r\n" + strMsg;
                    }
                }
                else
                {
                    // With no synth selected, the status falls back to describing the selected
                    // MIDI Out port. For a non-VSTi port, the line target is moved to MidiPortOut.
                    int iPort = IPortSelected();
                    if (0 <= iPort)
                    {
                        strT = SynthMgr.PortName(iPort);

                        if (DXUtil.PortIsVstI(iPort))
                        {
                            strT = strT + " is a VST-Instrument.";
                        }
                        else
                        {
                            int yT;
                            lc = MidiPortOut;
                            m_ctlDrawLineTo = lc;
                            // Both terms refer to MidiPortOut here, so yT is that list's midpoint
                            // within its frame.
                            yT = (m_ctlDrawLineTo.Bottom + lc.Top) / 2;
                            m_yCtlDrawLineTo = FrameMidiPortOut.Top + yT;
                            if (SynthMgr.PortIsMapper(iPort))
                            {
                                strT = strT + " routes MIDI events to multiple ports.";
                            }
                            else  if (SynthMgr.PortIsInternalSynth(iPort))
                            {
                                strT = strT + " is a synthesizer built into the sound card.";
                            }
                            else
                            {
                                // An external port with no synth gets guidance text explaining how
                                // to add a synth and assign tracks to it.
                                strT = strT + " is an external MIDI port with no synthesizers assigned to it.\r\n" +
                                              "If you have a synthesizer connected to this port, press the \"Add a synthesizer\" button.\r\n" +
                                              "Then, assign one or more tracks to it by clicking the track's Instrument column on the Mixer screen.";
                            }
                        }
                    }
                }
                StatusShow(strT);
            }
            else
            {
                // The MIDI Out list itself gets no status text; only the frame offset is added to
                // its y.
                m_yCtlDrawLineTo += FrameMidiPortOut.Top;
            }

            PageMgr.InvalidateWinIfVisible(this);

            EnableButtons();
        }

        /// <summary>
        /// Draws the connector lines. A trunk runs from the target row down to the status box, a
        /// horizontal branch joins the trunk to the target, and when the synth list is the target,
        /// a diagonal runs from the selected port row to the selected synth. Each line is drawn
        /// twice, light gray and then black offset by 2 pixels, to form a pair.
        /// </summary>
        void SynthPortLineDraw(PaintEventArgs epaint)
        {
        int xMid, x1, x2, y1, y2, yT;
        Graphics g = epaint.Graphics;
        int yOffs, yOffsb;

            // With the designer layout, x0 = 253 + 6 + 206 = 465 and xMid = (7 + 465) / 2 = 236.
            // xMid is the x of the vertical trunk between the two columns.
            int x0 = FrameSelSynth.Left + SynthList.Left + MidiPortOut.Right;
            xMid = (FrameMidiPortOut.Left + x0) / 2;

            ListBox lb = SynthList;
            if (m_ctlDrawLineTo == lb)
            {
                // draw line from the Midi box to the synth list

                x1 = xMid;
                x2 = FrameSelSynth.Left + lb.Left;
                // When the synth list is the target, the branch runs from the trunk to the list's
                // left edge at the selected synth's row; for other targets it uses
                // m_yCtlDrawLineTo.
                y1 = YOfSynth() + 8;
                yOffs = 2;
            }
            else
            {
                // draw line from the left Midi box to some other selection

                x1 = MidiPortOut.Right + FrameMidiPortOut.Left;
                x2 = xMid;
                y1 = m_yCtlDrawLineTo;
                yOffs = 0;
            }
            yT = TextStatus.Top;
            g.DrawLine(Pens.LightGray, xMid, y1, xMid, yT);
            g.DrawLine(Pens.Black, xMid + 2, yOffs + y1, xMid + 2, yT);

            g.DrawLine(Pens.LightGray, x1, y1, x2, y1);
            yOffsb = y1 + 2;
            g.DrawLine(Pens.Black, yOffs + x1, yOffsb, x2, yOffsb);

            // any temp line for any selection?

            if (m_ctlDrawLineTo == SynthList)
            {
                Pen pen;
                int offs;
                // If synth List selection
                // draw line from right Port to some active Port

                y1 = ((MidiPortOut.SelectedIndex - MidiPortOut.TopIndex) * 15) + 8;
                if ((y1 >= 0) && (y1 <= (MidiPortOut.Height + FrameMidiPortOut.Top)))
                {
                    y1 = MidiPortOut.Top + (FrameMidiPortOut.Top + y1);

                    x1 = MidiPortOut.Right + FrameMidiPortOut.Left;
                    x2 = SynthList.Left + FrameSelSynth.Left;

                    y2 = YOfSynth() + 5;
                    // YOfSynth returns -1 when the synth row is not visible, which suppresses the
                    // diagonal.
                    if (y2 >= 0)
                    {
                        pen = Pens.LightGray;
                        offs = 0;
                        g.DrawLine(pen, x1, y1, x2, y2);
                        pen = Pens.Black;
                        offs = 2;
                        g.DrawLine(pen, x1, offs + y1, x2, offs + y2);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the form y of the selected synth row, or -1 when it is outside the visible area.
        /// Example: SelectedIndex 3 and TopIndex 1 give 2 × 13 + 4 = 30; if 30 is less than the
        /// list height, the result is lb.Top + 30.
        /// </summary>
        int YOfSynth()
        {
        int ii, yT;
        ListBox lb;

            lb = SynthList;

            ii = (lb.SelectedIndex - lb.TopIndex) * 13; // item list font is height 13
            ii += 4; // center line in ctrl

            yT = -1;
            if ((ii >= 0) && (ii < lb.Height))
            {
                yT = lb.Top + ii;
            }
            return yT;
        }

        void FillSynthAndPatchLibList()
        {
        int ii;
        string strPL;

            // The current selection is kept by item data, which is the synth index, so it survives
            // the clear below. The default synth is the fallback.
            int iSyn = ISynthSelected();
            if (iSyn == -1)
            {
                iSyn = SynthMgr.GetDefaultSynth();
            }

            SynthList.Items.Clear();
            ListPatchLibs.Items.Clear();

            int cnt = SynthMgr.SynthCount();
            for (ii = 0; ii < cnt; ii++)
            {
                // VSTi effects and ReWire devices are skipped, so list positions can differ from
                // synth indexes. ListPatchLibs gets one entry for each SynthList entry, and the
                // two lists stay index-parallel.
                if (!DXUtil.SynthIsVstiFX(ii) && !RewireUtil.SynthIsRewireDev(ii))
                {
                    UiCtrl.CtrlAddItem(SynthList, GetSynthName(ii), ii);

                    strPL = SynthMgr.SynthOfIndex(ii).Path;
                    if (String.IsNullOrEmpty(strPL))
                    {
                        strPL = PageMgr.g_szNone;
                    }
                    else
                    {
                        strPL = ShellUtil.FriendlyFolderName(strPL);
                    }
                    UiCtrl.CtrlAddItem(ListPatchLibs, strPL);
                }
            }

            if (SynthList.Items.Count > 0)
            {
                // Reselects the saved synth. If it is no longer listed, the first entry is
                // selected, so a non-empty list always ends with a selection.
                UiCtrl.SetListIndexOfItemData(SynthList, iSyn);
                if (SynthList.SelectedIndex < 0)
                {
                    SynthList.SelectedIndex = 0;
                }
            }
        }

        string GetSynthName(int iSynth)
        {
            // -1 gives an empty name, and an index with no synth object gives the shared "none"
            // text.
            if (iSynth == -1)
            {
                return "";
            }
            IAddins.ISynth is_ = SynthMgr.SynthOfIndex(iSynth);

            if (is_ == null)
            {
                return PageMgr.g_szNone;
            }
            return is_.SynthName;
        }

        /// <summary>
        /// Selects the MIDI Out entry for the synth's port. Under register bit 88 the list holds
        /// device ids, so the port is first converted to its device.
        /// </summary>
        void SetMidiOutPortSelectedItemToSynthsPort(int iSynth)
        {
        int iDev;

            int iPort = SynthMgr.PortOfSynth(iSynth);
            iDev = iPort;
            if (RegUtilAs.TestRegBit(88))
            {
                iDev = SynthMgr.PortDevice(iPort);
            }

            // If the port is not listed, the selection is cleared with events suppressed, so the
            // port handler does not reselect the synth list.
            if (UiCtrl.IndexOfItemData(MidiPortOut, iDev) < 0)
            {
                bool fSave = m_fIgnoreEvents;
                m_fIgnoreEvents = true;
                MidiPortOut.SelectedIndex = -1;
                m_fIgnoreEvents = fSave;
            }
            else
            {
                SynthMgr.SetMidiOutPortListIndex(MidiPortOut, iDev);

                // The synth list is changed only when it differs, which avoids re-entering
                // SynthList_SelectedIndexChanged needlessly.
                if (iSynth != ISynthSelected())
                {
                    UiCtrl.SetListIndexOfItemData(SynthList, iSynth);
                }
            }
        }

        void AudioPortIn_Enter(object sender, EventArgs e)
        {
            ShowStatus(AudioPortIn);
        }

        void AudioPortIn_SelectedIndexChanged(object sender, EventArgs e)
        {
            LogUtil1.LogControlClick(AudioPortIn);
            if (!m_fIgnoreEvents)
            {
                // Stores the new recording device and then refills all lists, so the other
                // controls reflect the change.
                Wvm.SetWaveDevIdIn(UiCtrl.ItemDataOfSelectedIndex(AudioPortIn), true); // 5.1.9 D429
                UpdateLists();
                ShowStatus(AudioPortIn);
            }
        }

        void AudioPortOut_Enter(object sender, EventArgs e)
        {
            ShowStatus(AudioPortOut);
        }

        void AudioPortOut_SelectedIndexChanged(object sender, EventArgs e)
        {
            LogUtil1.LogControlClick(AudioPortOut);
            if (!m_fIgnoreEvents)
            {
                int iq = UiCtrl.ItemDataOfSelectedIndex(AudioPortOut);

                // An item of -1 skips the open test. If the device fails to open, the combo
                // returns to the current device and nothing is stored.
                if ((iq != -1) && Wvm.ErrIfCantOpenWaveOut(iq))
                {
                    UiCtrl.SetListIndexOfItemData(AudioPortOut, Wvm.WaveDevIdOut());
                }
                else
                {
                    Wvm.SetWaveDevIdOut(iq, true, true); // 5.1.9 D429
                    UpdateLists();
                    ShowStatus(AudioPortOut);
                }
            }
        }

        /// <summary>
        /// Switches between one shared MIDI Out device and per-port synths. It first records the
        /// current synth's class, name, and path, then shuts the synth system down, stores the mode
        /// in register bit 88, rebuilds the ports for the new mode, and restarts.
        /// </summary>
        void CheckMsetupUseSingleMidiOut_Click(object sender, EventArgs e)
        {
        int iPort, iDev;
        int iSynth, iSynProg;
        string strOldNameSynth, strOldSynthPath;
        int iClToFind;
        bool bUseSingle;

            iSynth = iSynProg = -1;
            strOldSynthPath = strOldNameSynth = "";
            LogUtil1.LogControlClick(CheckMsetupUseSingleMidiOut);

            if (m_fIgnoreEvents)
            {
                return;
            }
            bUseSingle = UiCtrl.TestCheckBox(CheckMsetupUseSingleMidiOut);
            iClToFind = 0;

            iPort = -1;
            if (MidiPortOut.SelectedIndex >= 0)
            {
                iPort = UiCtrl.ItemDataOfIndex(MidiPortOut, -1);
            }
            // In device-id mode the item data is a device, and the port defaults to 0 when any
            // ports exist. Otherwise the item is a port, which is converted to its device.
            if (MidiPortOutHoldsDevids())
            {
                iDev = iPort;
                iPort = -1;
                if (SynthMgr.PortCount() > 0)
                {
                    iPort = 0;
                }
            }
            else
            {
                iDev = SynthMgr.PortDevice(iPort);
            }

            iSynth = ISynthSelected();
            // A selected synth that is not on the chosen port is dropped, and the default synth is
            // used instead.
            if (SynthMgr.PortOfSynth(iSynth) != iPort)
            {
                // list selection was bogus
                iSynth = -1;
            }

            if (iDev < 0)
            {
                if (SynthMgr.PortCount() > 0)
                {
                    iDev = 0;
                }
            }

            if (iSynth == -1)
            {
                iSynth = SynthMgr.GetDefaultSynth();
            }

            // if there is a default synth, remember its attributes
            if (iSynth != -1)
            {
                iClToFind = SynthMgr.SynthIClass(iSynth);
                strOldNameSynth = GetSynthName(iSynth);
                strOldSynthPath = SynthMgr.GetSynthPath(iSynth);
            }

            // Device settings are saved before teardown, so the per-port branch below can reload
            // them with LoadDeviceSettings.
            RegUtilAs1.SaveDeviceSettingsToRegistry();

            // Taken before teardown. If every track was bound before the switch, unbound tracks
            // are rebound to the new synth at the end.
            bool bBindTracksToNewSynth = SynthMgr.AreAllTracksBoundToSynths();
            SynthMgr.SetDefaultSynth(-1);

            US428.US428Term();

            // Both shutdown calls must succeed; if either fails, the handler returns before the
            // mode bit is changed.
            if (!(SynthMgr.SynthsTerm(false) && SynthMgr.SynthsTerm(true)))
            {
                return;
            }

            RegUtilAs.SetRegBitTo(88, bUseSingle);

            int iSynthToUse = -1;

            SynthList.Items.Clear();
            if (bUseSingle)
            {
                if (iDev >= 0)
                {
                    // Single mode rebuilds around this one device. The old synth's class name is
                    // passed as the third argument when ensuring a General MIDI synth on port 0,
                    // which is assumed to become synth 0.
                    SynthMgr.PortAdd(iDev);
                    strOldSynthPath = SynthMgr.SynthClassName(iClToFind);

                    if (SynthMgr.EnsurePortHasSynth(0, SynthMgr.IClassOfGenMidi(), strOldSynthPath, ""))
                    {
                        iSynthToUse = 0;  // presume that this is the first in the synth list
                    }
                }
            }
            else
            {
            int jj;

                SynthMgr.LoadDeviceSettings();
                if (iDev >= 0)
                {
                    iPort = SynthMgr.PortOfDevice(iDev);
                    if (iPort >= 0)
                    {
                        // The class falls back to General MIDI, and the name falls back to "class
                        // - port", when nothing was remembered.
                        if (iClToFind == -1)
                        {
                            iClToFind = SynthMgr.IClassOfGenMidi();
                        }
                        if (String.IsNullOrEmpty(strOldNameSynth))
                        {
                            strOldNameSynth = SynthMgr.SynthClassName(iClToFind) +
                                " - " + SynthMgr.PortName(iPort);
                        }
                        if (SynthMgr.EnsurePortHasSynth(iPort, iClToFind, strOldNameSynth, strOldSynthPath))
                        {
                            iSynthToUse = 0;
                            // Searches for the synth of the remembered class on this port and
                            // makes it the default. If the loop ends without a match, jj equals
                            // the count and iSynthToUse becomes -1.
                            for (jj = 0; jj < SynthMgr.SynthCount(); jj++)
                            {
                                if ((SynthMgr.SynthIClass(jj) == iClToFind) && (SynthMgr.PortOfSynth(jj) == iPort))
                                {
                                    SynthMgr.SetDefaultSynth(jj);
                                    break;
                                }
                            }
                            iSynthToUse = jj;
                            if (jj >= SynthMgr.SynthCount())
                            {
                                iSynthToUse = -1;
                            }
                        }
                    }
                }
            }

            US428.US428Init();
            UpdateLists();
            // The synth list is selected explicitly only in single mode; UpdateLists has already
            // restored a selection otherwise.
            if (bUseSingle) // 5.2.1
            {
                UiCtrl.SetListIndexOfItemData(SynthList, iSynthToUse);
            }
            if (bBindTracksToNewSynth)
            {
                SynthMgr.BindUnboundTracksToSynths(iSynthToUse);
            }
        }

        void CmdAddASynthesizer_Click(object sender, EventArgs e)
        {
            int iSynth;
            bool bShowPatchLib = false;

            LogUtil1.LogControlClick(CmdAddASynthesizer);
            // Starts at 0, and the dialog writes back the new synth's index. A negative result
            // means nothing was added, so the lists are left unchanged.
            iSynth = 0;

            DlgAddSynth dlg = new DlgAddSynth();
            MDI.SetTopLeftWithinMDI(dlg, this, 4, 4);
            dlg.ShowDlg(IPortSelected(), ref iSynth, ref bShowPatchLib);
            if (iSynth >= 0)
            {
                UpdateLists();
                if (bShowPatchLib)
                {
                    // If the dialog asked for it, the new synth's patch library is opened, and the
                    // lists are refilled again afterward because the library path may have
                    // changed.
                    SynthMgr.SynthShowPatchlibDialog(iSynth);
                    UpdateLists();
                }

                UiCtrl.SetListIndexOfItemData(SynthList, iSynth);
                // Selects the new synth and saves its properties to the registry.
                RegUtilAs1.SaveSynthProps(iSynth);
            }
            EnableButtons();
        }

        void CmdAudioSubsystem_Click(object sender, EventArgs e)
        {
            LogUtil1.LogControlClick(CmdAudioSubsystem);
            DlgDXFilter dlg = new DlgDXFilter();
            AsioUtl.DriverAsio();
            MDI.SetTopLeftWithinMDI(dlg, this);
            // Lists are refilled after the dialog, because changes there can alter the available
            // audio devices.
            dlg.ShowDlg(1);

            UpdateLists();
        }

        void CmdLoadSoundFontFile_Click(object sender, EventArgs e)
        {
        int iSynth;
        int iPort;
        String strFile, strName;

            strFile = null;
            LogUtil1.LogControlClick(CmdLoadSoundFontFile);
            iPort = IPortSelected();
            // A SoundFont is loaded only when a port is selected and the selected synth is a
            // SoundFont synth. A nonzero result from SynthAddInstance refreshes the status text.
            if (iPort < 0)
            {
                ErrMgr.MsgWarning0("You must first select the MIDI Out port that this synthesizer is attached to.");
            }
            else
            {
                iSynth = ISynthSelected();

                if (SynthMgr.SynthIsSfont(iSynth))
                {
                    strName = GetSynthName(iSynth);
                    if (PageMgr.PromptPathSynth(ref strFile,
                                PageMgr.PROMPT_PATH_Open | PageMgr.PROMPT_SYNTH_SF2,
                                strName))
                    {
                        if (0 != SynthMgr.SynthAddInstance(0, strName, iPort, strFile))
                        {
                            ShowStatus(SynthList);
                        }
                    }
                }
            }
        }

        void CmdRemoveSynth_Click(object sender, EventArgs e)
        {
        int iSynth, iPort;
        string strName;

            LogUtil1.LogControlClick(CmdRemoveSynth);

            iSynth = ISynthSelected();
            // The name is read before RemoveSynth, so the registry entry that is deleted belongs
            // to the synth that was removed.
            iPort = SynthMgr.PortOfSynth(iSynth);
            strName = SynthMgr.GetSynthName(iSynth);

            bool bBindTracksToNewSynth = SynthMgr.AreAllTracksBoundToSynths();

            // The hourglass and the wait cursor are set only around the removal and the registry
            // deletion.
            PageMgr.HourGlass(true);
            this.Cursor = Cursors.WaitCursor;

            SynthMgr.RemoveSynth(iSynth, false);

            RegUtilAs1.DelRegSynthEntry(strName);

            this.Cursor = Cursors.Default;
            PageMgr.HourGlass(false);

            UpdateLists();
            EnableButtons();

            // Tracks that lost their synth are rebound to the default synth only if every track
            // was bound before the removal.
            if (bBindTracksToNewSynth)
            {
                SynthMgr.BindUnboundTracksToSynths(SynthMgr.GetDefaultSynth());
            }
        }

        void CmdTestMidiConnections_Click(object sender, EventArgs e)
        {
            PageMgr.ShowPageForce(9);
        }

        void CheckDefaultSynth_Click(object sender, EventArgs e)
        {
            // Shares the default-synth dialog. The checkbox becomes the sender, which
            // CmdSetDefaultSynth_Click casts to Control for logging.
            CmdSetDefaultSynth_Click(sender, e);
        }

        void CheckTooSlowToEcho_Click(object sender, EventArgs e)
        {
            // Writes the checkbox state straight to the selected synth's flag.
            SynthMgr.SetSynthFlag(ISynthSelected(), (int)synthflag.SYNTHFLAG_CANT_ECHO_IN,
                                    UiCtrl.TestCheckBox(CheckTooSlowToEcho));
        }

        void CmdAssignAllTracks_Click(object sender, EventArgs e)
        {
        int ii, trkKind;
        int iSynth;

            iSynth = ISynthSelected();

            // Walks the track indexes from the first track with MIDI data up to and including
            // Tracks.Count(). Example: first 1 and count 3 handle tracks 1, 2, and 3.
            ii = SeqMgr.FirstTrackWithMidiData();
            if (ii <= g.Tracks.Count())
            {
                do // for each track
                {
                    trkKind = TrkUtil.TrackKind(ii);
                    switch (trkKind)
                    {
                        // Track kinds 2 and 3 keep their current synth.
                        case 2:
                        case 3:
                            break;
                        default:
                            // The no-update setter is used inside the loop, and the mixer and MIDI
                            // handler are refreshed once after all tracks are set.
                            TrkUtil.SetTrackSynthNoUpdate(ii, iSynth);
                            TrkUtil.EnsureTrackHasBankProg(ii);
                            break;
                    }
                    ii += 1;
                } while (ii <= g.Tracks.Count());
            }
            Core.InvalidateMixrPict();
            SynthMgr.UpdateDefaultMidiHandler();
        }
        
        void CheckDisableForAsio_Click(object sender, EventArgs e)
        {
        int iDev;
        bool bDisable;

            if (!m_fIgnoreEvents)
            {
                bDisable = UiCtrl.TestCheckBox(CheckDisableForAsio);

                iDev = IPortSelected();
                SynthMgr.SetPortFlag(iDev, (int)portflag.MIDIPORT_OUT_DISABLE_FOR_ASIO, bDisable);
                // Disabling also stops the port's output if it is running. Enabling does not
                // restart it.
                if (bDisable)
                {
                    if (SynthMgr.IsMidiOutStarted(iDev))
                    {
                        SynthMgr.MidiOutStop(iDev);
                    }
                }
                SynthMgr.UpdatePortFlags();
            }
        }

        void CheckEliminateFeedback_Click(object sender, EventArgs e)
        {
            LogUtil1.LogControlClick(CheckEliminateFeedback);

        if (!m_fIgnoreEvents)
        {
            SynthMgr.SetPortFlag(IPortSelected(), (int)portflag.MIDIPORT_OUT_ELIMINATE_FEEDBACK,
                UiCtrl.TestCheckBox(CheckEliminateFeedback));
        }
        }
        
        void MidiPortsIn_Enter(object sender, EventArgs e)
        {
            ShowStatus(MidiPortsIn);
        }

        void MidiPortsIn_SelectedIndexChanged(object sender, EventArgs e)
        {
            LogUtil1.LogControlClick(MidiPortsIn);
            // The default MIDI In device is written only when no MIDI manager handler is
            // installed; the status is shown in either case.
            if (!m_fIgnoreEvents && (AddinMgr.g_handlerMidiMgr == null)) // allow third party MIDI manager to write these reg keys
            {
                SynthMgr.SetDefaultMidiDevIdIn(UiCtrl.ItemDataOfSelectedIndex(MidiPortsIn));
            }
            ShowStatus(MidiPortsIn);
        }

        /// <summary>
        /// ItemCheck fires before the check state changes. The item is set to the new value under
        /// the ignore flag, so the nested ItemCheck that SetItemChecked raises is skipped, and then
        /// the enable state is stored.
        /// </summary>
        void MidiPortsIn_ItemCheck(object sender, ItemCheckEventArgs e)
        {
        bool bEnabled;

            if (!m_fIgnoreEvents)
            {
            int iDev;
            int iSelect = e.Index;

                iDev = UiCtrl.ItemDataOfIndex(MidiPortsIn, iSelect);

                bEnabled = (e.NewValue == CheckState.Checked) ? true : false;

                m_fIgnoreEvents = true;
                MidiPortsIn.SetItemChecked(iSelect, bEnabled);
                MidiPortsIn.Refresh();
                m_fIgnoreEvents = false;

                SynthMgr.SetMidiDevIdInEnabled(iDev, bEnabled);
            }
        }

        void MidiPortOut_Enter(object sender, EventArgs e)
        {
            ShowStatus(MidiPortOut);
        }

        void MidiPortOut_SelectedIndexChanged(object sender, EventArgs e)
        {
        int iSynthToSelect;
        int iPort;
        int i;

            LogUtil1.LogControlClick(MidiPortOut);
            if (!m_fIgnoreEvents)
            {
                // With no ports there is nothing to map, so the handler exits before touching the
                // synth list or the status.
                if (SynthMgr.PortCount() == 0)
                {
                    return;
                }

                if (MidiPortOutHoldsDevids())
                {
                    int iDev = UiCtrl.ItemDataOfSelectedIndex(MidiPortOut);
                    // In device-id mode, the selection rebinds port 0 to the chosen device only
                    // when the device differs and there is one port, or at most two ports with
                    // port 1 using the mapper. Otherwise the handler returns with no refresh.
                    if ((SynthMgr.PortDevice(0) != iDev) &&
                        ((SynthMgr.PortCount() == 1) ||
                        ((SynthMgr.PortCount() <= 2) && 
                        SynthMgr.GetPortFlag(1, (int)portflag.MIDIPORT_OUT_USES_MAPPER))))
                    {
                        bool bWasStopped;
                        int handlerSaved;

                        // The MIDI handler is set to 0 during the swap. bWasStopped is true when
                        // port 0's output was running: that output is stopped and later restarted,
                        // and if it was not running, playback is stopped instead.
                        handlerSaved = SynthMgr.GetMidiHandler();
                        SynthMgr.SetMidiHandler(0); // so mapper won't send events
                        bWasStopped = SynthMgr.IsMidiOutStarted(0);
                        if (bWasStopped)
                        {
                            SynthMgr.MidiOutStop(0);
                        }
                        else
                        {
                            RecPlay.StopPlaying(false);
                        }

                        SynthMgr.PortAdd1(iDev, null, -1, true);
                        if (bWasStopped)
                        {
                            SynthMgr.MidiOutStart(0);
                        }
                        SynthMgr.SetMidiHandler(handlerSaved);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                iPort = IPortSelected();
                iSynthToSelect = -1;
                // Finds the first synth-list position whose synth is on the selected port.
                // iSynthToSelect is a list position, so it can be assigned to SelectedIndex
                // directly.
                i = 0;  // find a synth for this port
                if (i < SynthList.Items.Count)
                {
                    do
                    {
                        int iS = UiCtrl.ItemDataOfIndex(SynthList, i);
                        if (iPort == SynthMgr.PortOfSynth(iS))
                        {
                            iSynthToSelect = i;
                            break;
                        }
                        i += 1;
                    } while (i < SynthList.Items.Count);
                }
                    // The synth selection is left as it is only when no synth matches, nothing is
                    // selected, and a port is selected. Otherwise it becomes the match, or -1 when
                    // there is none.
                    if ((iSynthToSelect >= 0) || (SynthList.SelectedIndex != -1) || (iPort == -1))
                    {
                        bool fSave = m_fIgnoreEvents;
                        m_fIgnoreEvents = true;
                        SynthList.SelectedIndex = iSynthToSelect;
                        m_fIgnoreEvents = fSave;
                    }
                }

                if (SynthList.SelectedIndex >= 0 || MidiPortOut.SelectedIndex >= 0)
                {
                    ShowStatus(SynthList);
                }
                PageMgr.InvalidateWinIfVisible(this);
                EnableButtons();
            }
        }

        void MidiPortOut_SelectedValueChanged(object sender, EventArgs e)
        {
            // Only repaints, which redraws the connector lines.
            PageMgr.InvalidateWinIfVisible(this);
        }

        void CmdShowPatchLib_Click(object sender, EventArgs e)
        {
            LogUtil1.LogControlClick(CmdShowPatchLib);
            int iSynth = ISynthSelected();
            if (iSynth >= 0)
            {
                SynthMgr.SynthShowPatchlibDialog(iSynth);
            }
            // Refilled even when no synth was selected, because the dialog may change a library
            // path shown in ListPatchLibs.
            FillSynthAndPatchLibList();
        }

        void CmdSetDefaultSynth_Click(object sender, EventArgs e)
        {
        int iBnkPrg;
        int iSynth = 0, iBank = 0, iProg = 0;

            LogUtil1.LogControlClick((Control)sender);
            if (!m_fIgnoreEvents)
            {
                iSynth = ISynthSelected();
                // The dialog starts at the current default bank and program when the selected
                // synth is already the default. Otherwise it starts at -1 for a VSTi, or ~(-1) = 0
                // for any other synth.
                if (iSynth == SynthMgr.GetDefaultSynth())
                {
                    iBnkPrg = SynthMgr.GetDefaultBankProg();
                }
                else
                {
                    iBnkPrg = -1;
                    if (!DXUtil.SynthIsVsti(iSynth))
                    {
                        iBnkPrg = ~iBnkPrg;
                    }
                }

                DlgSelInstr dlg = new DlgSelInstr();
                MDI.SetTopLeftWithinMDI(dlg);
                // The dialog can change the synth as well as the bank and program; both are stored
                // only if it returns true.
                if (dlg.ShowDlg(ref iSynth, ref iBnkPrg, -1, 4, "Select the primary Synthesizer and Bank"))
                {
                    SynthMgr.SetDefaultSynth(iSynth);
                    SynthMgr.SetDefaultBankProg(iBnkPrg);

                    Rtas.OpenMix();

                }
                EnableButtons();
            }
        }
       
        void SynthList_Enter(object sender, EventArgs e)
        {
            ShowStatus(SynthList);
        }

        void SynthList_SelectedIndexChanged(object sender, EventArgs e)
        {
        int ii;

            LogUtil1.LogControlClick(SynthList);
            // Mirrors the selection into the parallel patch-library list before the ignore check,
            // so programmatic selections are followed as well. This happens only while both lists
            // have the same count.
            if (ListPatchLibs.Items.Count == SynthList.Items.Count)
            {
                ListPatchLibs.SelectedIndex = SynthList.SelectedIndex;
            }
            if (m_fIgnoreEvents)
            {
                return;
            }
            ii = ISynthSelected();
            // A user selection moves the MIDI Out list to the synth's port and then refreshes the
            // status and the patch-library button text.
            SetMidiOutPortSelectedItemToSynthsPort(ii);

            ShowStatus(SynthList);

            SetShowPatchLibText(ii);

            PageMgr.InvalidateWinIfVisible(this);
        }

        void SynthList_SelectedValueChanged(object sender, EventArgs e)
        {
            // Only repaints, which redraws the connector lines.
            PageMgr.InvalidateWinIfVisible(this);
        }

        void CheckMidiThru_Click(object sender, EventArgs e)
        {
        int iDev;

            LogUtil1.LogControlClick(CheckMidiThru);
            if (!m_fIgnoreEvents)
            {
                iDev = IPortSelected();
                // Writes the requested state and then reads back what the manager kept, with
                // events suppressed, so the checkbox shows the stored value.
                SynthMgr.SetPortMidiThru(iDev, UiCtrl.TestCheckBox(CheckMidiThru));
                m_fIgnoreEvents = true;
                CheckMidiThru.Checked = SynthMgr.PortMidiThru(iDev);
                m_fIgnoreEvents = false;
                SynthMgr.RefreshMidiHandler();
            }
        }
        
        void CheckVstiHandlesPanVol_Click(object sender, EventArgs e)
        {
        int bDontPanVol;

            if (!m_fIgnoreEvents)
            {
                // Stores the inverse of the checkbox in the pan/volume flag, matching how
                // EnableButtons displays it.
                bDontPanVol = (!UiCtrl.TestCheckBox(CheckVstiHandlesPanVol) ? 1 : 0);
                SynthMgr.SetSynthFlag(ISynthSelected(), (int)synthflag.SYNTHFLAG_VSTI_HANDLES_PANVOL, bDontPanVol != 0);
            }
        }

        void CmdMidiRoute_Click(object sender, EventArgs e)
        {
            MidiRoute ctl = new MidiRoute();
            // The routing dialog is placed relative to the button that opened it.
            MDI.SetTopLeftWithinMDI(ctl, this.CmdMidiRoute);
            ctl.ShowDlg();
        }

        void SetShowPatchLibText(int iSynth)
        {
            // VSTi synths get "Edit VSTi Properties", load-only synth classes get "Show", and all
            // others get "Edit". An index of -1 skips the VSTi test and goes straight to the class
            // check.
            if ((iSynth != -1) && (DXUtil.SynthIsVsti(iSynth)))
            {
                CmdShowPatchLib.Text = "Edit VSTi Properties...";
            }
            else if (SynthMgr.SynthClassIsLoadOnly(SynthMgr.SynthIClass(iSynth)))
            {
                CmdShowPatchLib.Text = "Show Patch Library...";
            }
            else
            {
                CmdShowPatchLib.Text = "Edit Patch Library...";
            }
        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // When disposing, the designer components are released first, and the finally block
            // makes sure the base cleanup still runs if that throws.
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
                base.Dispose(disposing);
        }
    }
}
