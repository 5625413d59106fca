/*
 * Runs a modal dialog where the user picks where a track's MIDI goes: either a synthesizer with a
 * bank and program, or a ReWire device. ShowDlg seeds the state from the caller's synth and
 * bank/prog values and picks the starting tab. It then runs the form modally and, on OK, hands
 * m_iSynth and m_iBankProg back through its ref parameters; with the Global flag it also stores
 * the default synth, the default bank/prog and the force bit. Selection changes flow down
 * FillSynthList, FillBanks and FillProgs, and SetCheckboxes then recomputes the default
 * checkboxes, while m_fIgnoreEvents stops list changes made in code from re-entering the handlers.
 * m_fCancel starts true, and only CmdOK_Click clears it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AsNative;
using AsBase;

namespace astudio
{
    public class DlgSelInstr : System.Windows.Forms.Form
    {
        #region Forms

        private System.Windows.Forms.TabControl TsMidiOut;
        private System.Windows.Forms.TabPage TsSynthesizer;
        private System.ComponentModel.Container components;
        private System.Windows.Forms.TabPage TsRewire;
        private System.Windows.Forms.ComboBox ComboSynth;
        private System.Windows.Forms.ComboBox ComboBank;
        private System.Windows.Forms.ListBox LbProgChange;
        private System.Windows.Forms.Button CmdHelpPatchlib;
        private System.Windows.Forms.CheckBox CheckDefaultBankProg;
        private System.Windows.Forms.CheckBox CheckForceAllTracksToDefaultBank;
        private System.Windows.Forms.CheckBox CheckDefaultBank;
        private System.Windows.Forms.CheckBox CheckDefaultSynth;
        private System.Windows.Forms.CheckBox CheckPreviewSound;
        private astudio.UiFrame1 FrameProg;
        private System.Windows.Forms.Button CmdCancel;
        private System.Windows.Forms.Button CmdOK;
        private System.Windows.Forms.Label MidiOutPortName;
        private System.Windows.Forms.Label LabelMidiOutPort;
        private System.Windows.Forms.Label LabelBank;
        private System.Windows.Forms.Label LabelSynthesizer;
        private System.Windows.Forms.Label LabelPrompt;
        private System.Windows.Forms.Button CmdStartRewireAppNow;
        private System.Windows.Forms.Label LabelRewireWarning;
        private System.Windows.Forms.TreeView TvDevices;
        private System.Windows.Forms.Label LabelMidiOutWarning;
        private System.Windows.Forms.Label LabelMidiPrompt;
        private System.Windows.Forms.TextBox TextNoBankForVsti;
        #endregion
        /// <summary>
        /// Serves as the button caption and as a mode test: CmdHelpPatchlib_Click compares the
        /// button's Text to this string, so FillBanks and the click handler must both use this
        /// exact value.
        /// </summary>
        private static string SZ_EditVstiProperties = "Edit VSTi Properties...";

        /// <summary>
        /// These tab indices follow the order in which InitializeComponent adds the pages; when
        /// ShowDlg removes TsRewire, index 1 can no longer be selected.
        /// </summary>
        private static int TAB_Synthesizer = 0;
        private static int TAB_Rewire      = 1;

        public static int FLAGS_SELINST_Global        = 0x04;       // Set the synth/instrument for the song/studio,
        // not just for the track.

        public static int FLAGS_SELINST_DrumsOnly     = 0x02;       // Only allow drum instruments to be selected on
        // this track.

        public static int FLAGS_SELINST_BankProgOnly  = 0x01;
        // Don't allow selection of the synthesizer on
        // this track. Normally selection of the synthesizer
        // is permitted.
        //---------- Globals

        private int m_iSynth;
        /// <summary>
        /// The ReWire device/bus/channel code the user chose, or -1 when none is chosen;
        /// CmdOK_Click treats -1 on the ReWire tab as a cancel.
        /// </summary>
        private int  m_iDevBusChanSelected;
        /// <summary>
        /// Holds a combined bank and program value; the code masks it with 0x7F for the program and
        /// with -128 for the bank, or it holds -1 when no program is chosen.
        /// </summary>
        private int m_iBankProg;
        private int m_iTrack;
        private int m_iSynthDefault;
        /// <summary>
        /// Set by TvDevices_NodeMouseClick when a node reports an error, and used later by
        /// CmdStartRewireAppNow_Click to address the same device.
        /// </summary>
        private int m_iDevStartServer;
        private int m_iBankProgDefault;
        private int m_flagsSelInstr;
        /// <summary>
        /// m_fIgnoreEvents stays true while the code fills or selects list items, so the change
        /// handlers return at once instead of acting on those changes.
        /// </summary>
        private bool m_fCancel, m_fIgnoreEvents, m_fForceAllTracksToDefaultBank;
        private bool m_fActivated;
        /// <summary>
        /// Set when a ReWire change arrives while the tree can't be refreshed; OnActivated and
        /// FillRewireDevices consume it.
        /// </summary>
        private bool m_fUpdateRewireDevices;
        /// <summary>
        /// Defers the patch library dialog until after ShowDialog returns, so it doesn't open over
        /// this modal form.
        /// </summary>
        private  bool m_fShowPatchlibDialog;

        #region Init+Term

        //************************************************** DlgSelInstr::DlgSelInstr
        // Constructor
        //
        public DlgSelInstr()
        {
            // If InitializeComponent or LocalizeForm throws, fWinInit stays false and the finally
            // block disposes the partly built form before the exception propagates.
            var fWinInit = false;
            try
            {
                InitializeComponent();
                LocalizeGen.LocalizeForm(this);
                m_fActivated = false;
                fWinInit = true;
            }
            finally
            {
                if (!fWinInit)
                    base.Dispose(true);
            }
        }// DlgSelInstr::DlgSelInstr
        
        

        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        //************************************************** DlgSelInstr::InitializeComponent
        // Required method for Designer support - do not modify
        // the contents of this method with the code editor.
        //
        private void InitializeComponent()
        {
                this.TsMidiOut = new System.Windows.Forms.TabControl();
                this.TsSynthesizer = new System.Windows.Forms.TabPage();
                this.LabelMidiPrompt = new System.Windows.Forms.Label();
                this.LabelMidiOutWarning = new System.Windows.Forms.Label();
                this.CmdHelpPatchlib = new System.Windows.Forms.Button();
                this.CheckDefaultBankProg = new System.Windows.Forms.CheckBox();
                this.CheckForceAllTracksToDefaultBank = new System.Windows.Forms.CheckBox();
                this.CheckDefaultBank = new System.Windows.Forms.CheckBox();
                this.CheckDefaultSynth = new System.Windows.Forms.CheckBox();
                this.CheckPreviewSound = new System.Windows.Forms.CheckBox();
                this.FrameProg = new astudio.UiFrame1();
                this.LbProgChange = new System.Windows.Forms.ListBox();
                this.TextNoBankForVsti = new System.Windows.Forms.TextBox();
                this.ComboBank = new System.Windows.Forms.ComboBox();
                this.ComboSynth = new System.Windows.Forms.ComboBox();
                this.MidiOutPortName = new System.Windows.Forms.Label();
                this.LabelMidiOutPort = new System.Windows.Forms.Label();
                this.LabelBank = new System.Windows.Forms.Label();
                this.LabelSynthesizer = new System.Windows.Forms.Label();
                this.TsRewire = new System.Windows.Forms.TabPage();
                this.LabelRewireWarning = new System.Windows.Forms.Label();
                this.CmdStartRewireAppNow = new System.Windows.Forms.Button();
                this.TvDevices = new System.Windows.Forms.TreeView();
                this.CmdCancel = new System.Windows.Forms.Button();
                this.CmdOK = new System.Windows.Forms.Button();
                this.LabelPrompt = new System.Windows.Forms.Label();
                this.TsMidiOut.SuspendLayout();
                this.TsSynthesizer.SuspendLayout();
                this.FrameProg.SuspendLayout();
                this.TsRewire.SuspendLayout();
                this.SuspendLayout();
                // 
                // TsMidiOut
                // 
                this.TsMidiOut.Controls.Add(this.TsSynthesizer);
                this.TsMidiOut.Controls.Add(this.TsRewire);
                this.TsMidiOut.Location = new System.Drawing.Point(0, 30);
                this.TsMidiOut.Name = "TsMidiOut";
                this.TsMidiOut.SelectedIndex = 0;
                this.TsMidiOut.Size = new System.Drawing.Size(617, 415);
                this.TsMidiOut.TabIndex = 17;
                this.TsMidiOut.SelectedIndexChanged += new System.EventHandler(this.TsMidiOut_SelectedIndexChanged);
                // 
                // TsSynthesizer
                // 
                this.TsSynthesizer.Controls.Add(this.LabelMidiPrompt);
                this.TsSynthesizer.Controls.Add(this.LabelMidiOutWarning);
                this.TsSynthesizer.Controls.Add(this.CmdHelpPatchlib);
                this.TsSynthesizer.Controls.Add(this.CheckDefaultBankProg);
                this.TsSynthesizer.Controls.Add(this.CheckForceAllTracksToDefaultBank);
                this.TsSynthesizer.Controls.Add(this.CheckDefaultBank);
                this.TsSynthesizer.Controls.Add(this.CheckDefaultSynth);
                this.TsSynthesizer.Controls.Add(this.CheckPreviewSound);
                this.TsSynthesizer.Controls.Add(this.FrameProg);
                this.TsSynthesizer.Controls.Add(this.TextNoBankForVsti);
                this.TsSynthesizer.Controls.Add(this.ComboBank);
                this.TsSynthesizer.Controls.Add(this.ComboSynth);
                this.TsSynthesizer.Controls.Add(this.MidiOutPortName);
                this.TsSynthesizer.Controls.Add(this.LabelMidiOutPort);
                this.TsSynthesizer.Controls.Add(this.LabelBank);
                this.TsSynthesizer.Controls.Add(this.LabelSynthesizer);
                this.TsSynthesizer.Location = new System.Drawing.Point(4, 22);
                this.TsSynthesizer.Name = "TsSynthesizer";
                this.TsSynthesizer.Size = new System.Drawing.Size(609, 389);
                this.TsSynthesizer.TabIndex = 0;
                this.TsSynthesizer.Text = "Synthesizer";
                this.TsSynthesizer.UseVisualStyleBackColor = true;
                // 
                // LabelMidiPrompt
                // 
                this.LabelMidiPrompt.AutoSize = true;
                this.LabelMidiPrompt.Location = new System.Drawing.Point(11, 11);
                this.LabelMidiPrompt.Name = "LabelMidiPrompt";
                this.LabelMidiPrompt.Size = new System.Drawing.Size(498, 13);
                this.LabelMidiPrompt.TabIndex = 18;
                this.LabelMidiPrompt.Text = "Use this tab to send the MIDI output to a synthesizer that was added with the View" +
                    " / Synthesizers menu ";
                // 
                // LabelMidiOutWarning
                // 
                this.LabelMidiOutWarning.Location = new System.Drawing.Point(344, 324);
                this.LabelMidiOutWarning.Name = "LabelMidiOutWarning";
                this.LabelMidiOutWarning.Size = new System.Drawing.Size(254, 59);
                this.LabelMidiOutWarning.TabIndex = 17;
                // 
                // CmdHelpPatchlib
                // 
                this.CmdHelpPatchlib.Location = new System.Drawing.Point(338, 60);
                this.CmdHelpPatchlib.Name = "CmdHelpPatchlib";
                this.CmdHelpPatchlib.Size = new System.Drawing.Size(260, 25);
                this.CmdHelpPatchlib.TabIndex = 16;
                this.CmdHelpPatchlib.Visible = false;
                this.CmdHelpPatchlib.Click += new System.EventHandler(this.CmdHelpPatchlib_Click);
                // 
                // FrameProg
                // 
                this.FrameProg.Controls.Add(this.LbProgChange);
                this.FrameProg.Location = new System.Drawing.Point(6, 91);
                this.FrameProg.Name = "FrameProg";
                this.FrameProg.Size = new System.Drawing.Size(592, 204);
                this.FrameProg.TabIndex = 8;
                this.FrameProg.TabStop = false;
                this.FrameProg.Text = "Instrument (MIDI Program)";
                // 
                // LbProgChange
                // 
                this.LbProgChange.ColumnWidth = 144;
                this.LbProgChange.Location = new System.Drawing.Point(6, 19);
                this.LbProgChange.MultiColumn = true;
                this.LbProgChange.Name = "LbProgChange";
                this.LbProgChange.Size = new System.Drawing.Size(580, 182);
                this.LbProgChange.TabIndex = 9;
                this.LbProgChange.SelectedIndexChanged += new System.EventHandler(this.LbProgChange_SelectedIndexChanged);
                // 
                // CheckPreviewSound
                // 
                this.CheckPreviewSound.Location = new System.Drawing.Point(7, 301);
                this.CheckPreviewSound.Name = "CheckPreviewSound";
                this.CheckPreviewSound.Size = new System.Drawing.Size(308, 17);
                this.CheckPreviewSound.TabIndex = 10;
                this.CheckPreviewSound.Text = "Preview instrument when selection changes";
                this.CheckPreviewSound.Click += new System.EventHandler(this.CheckPreviewSound_Click);
                // 
                // CheckDefaultSynth
                // 
                this.CheckDefaultSynth.Location = new System.Drawing.Point(7, 318);
                this.CheckDefaultSynth.Name = "CheckDefaultSynth";
                this.CheckDefaultSynth.Size = new System.Drawing.Size(260, 17);
                this.CheckDefaultSynth.TabIndex = 11;
                this.CheckDefaultSynth.Text = "Use this Synthesizer when creating new tracks";
                this.CheckDefaultSynth.Click += new System.EventHandler(this.CheckDefaultSynth_Click);
                // 
                // CheckDefaultBank
                // 
                this.CheckDefaultBank.Location = new System.Drawing.Point(7, 335);
                this.CheckDefaultBank.Name = "CheckDefaultBank";
                this.CheckDefaultBank.Size = new System.Drawing.Size(244, 17);
                this.CheckDefaultBank.TabIndex = 12;
                this.CheckDefaultBank.Text = "Use this Bank when creating new tracks";
                this.CheckDefaultBank.Click += new System.EventHandler(this.CheckDefaultBank_Click);
                // 
                // CheckDefaultBankProg
                // 
                this.CheckDefaultBankProg.Location = new System.Drawing.Point(7, 351);
                this.CheckDefaultBankProg.Name = "CheckDefaultBankProg";
                this.CheckDefaultBankProg.Size = new System.Drawing.Size(308, 17);
                this.CheckDefaultBankProg.TabIndex = 13;
                this.CheckDefaultBankProg.Text = "Use this Program (instrument) when creating new tracks";
                this.CheckDefaultBankProg.Click += new System.EventHandler(this.CheckDefaultBankProg_Click);
                // 
                // CheckForceAllTracksToDefaultBank
                // 
                this.CheckForceAllTracksToDefaultBank.Location = new System.Drawing.Point(7, 367);
                this.CheckForceAllTracksToDefaultBank.Name = "CheckForceAllTracksToDefaultBank";
                this.CheckForceAllTracksToDefaultBank.Size = new System.Drawing.Size(349, 17);
                this.CheckForceAllTracksToDefaultBank.TabIndex = 14;
                this.CheckForceAllTracksToDefaultBank.Text = "Force all loaded songs to use the default synthesizer and bank";
                this.CheckForceAllTracksToDefaultBank.Click += new System.EventHandler(this.CheckForceAllTracksToDefaultBank_Click);
                // 
                // TextNoBankForVsti
                // 
                this.TextNoBankForVsti.Location = new System.Drawing.Point(79, 91);
                this.TextNoBankForVsti.Name = "TextNoBankForVsti";
                this.TextNoBankForVsti.Size = new System.Drawing.Size(500, 200);
                this.TextNoBankForVsti.Multiline = true;
                this.TextNoBankForVsti.BorderStyle = System.Windows.Forms.BorderStyle.None;
                this.TextNoBankForVsti.Text = 
                    "If this VST-Instrument has been configured with the Edit Properties button,"
                    + "\r\nyou don't need to select a bank and program here.";
                // 
                // ComboBank
                // 
                this.ComboBank.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                this.ComboBank.Location = new System.Drawing.Point(79, 62);
                this.ComboBank.Name = "ComboBank";
                this.ComboBank.Size = new System.Drawing.Size(219, 21);
                this.ComboBank.TabIndex = 3;
                this.ComboBank.SelectedIndexChanged += new System.EventHandler(this.ComboBank_SelectedIndexChanged);
                // 
                // ComboSynth
                // 
                this.ComboSynth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                this.ComboSynth.Location = new System.Drawing.Point(79, 36);
                this.ComboSynth.Name = "ComboSynth";
                this.ComboSynth.Size = new System.Drawing.Size(219, 21);
                this.ComboSynth.TabIndex = 2;
                this.ComboSynth.SelectedIndexChanged += new System.EventHandler(this.ComboSynth_SelectedIndexChanged);
                // 
                // MidiOutPortName
                // 
                this.MidiOutPortName.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
                this.MidiOutPortName.Location = new System.Drawing.Point(419, 36);
                this.MidiOutPortName.Name = "MidiOutPortName";
                this.MidiOutPortName.Size = new System.Drawing.Size(179, 21);
                this.MidiOutPortName.TabIndex = 7;
                // 
                // LabelMidiOutPort
                // 
                this.LabelMidiOutPort.Location = new System.Drawing.Point(323, 40);
                this.LabelMidiOutPort.Name = "LabelMidiOutPort";
                this.LabelMidiOutPort.Size = new System.Drawing.Size(90, 17);
                this.LabelMidiOutPort.TabIndex = 6;
                this.LabelMidiOutPort.Text = "MIDI Out Port:";
                this.LabelMidiOutPort.TextAlign = System.Drawing.ContentAlignment.TopRight;
                // 
                // LabelBank
                // 
                this.LabelBank.Location = new System.Drawing.Point(14, 63);
                this.LabelBank.Name = "LabelBank";
                this.LabelBank.Size = new System.Drawing.Size(59, 25);
                this.LabelBank.TabIndex = 1;
                this.LabelBank.Text = "Bank:";
                this.LabelBank.TextAlign = System.Drawing.ContentAlignment.TopRight;
                // 
                // LabelSynthesizer
                // 
                this.LabelSynthesizer.Location = new System.Drawing.Point(9, 40);
                this.LabelSynthesizer.Name = "LabelSynthesizer";
                this.LabelSynthesizer.Size = new System.Drawing.Size(64, 23);
                this.LabelSynthesizer.TabIndex = 0;
                this.LabelSynthesizer.Text = "Synthesizer:";
                this.LabelSynthesizer.TextAlign = System.Drawing.ContentAlignment.TopRight;
                // 
                // TsRewire
                // 
                this.TsRewire.Controls.Add(this.LabelRewireWarning);
                this.TsRewire.Controls.Add(this.CmdStartRewireAppNow);
                this.TsRewire.Controls.Add(this.TvDevices);
                this.TsRewire.Location = new System.Drawing.Point(4, 22);
                this.TsRewire.Name = "TsRewire";
                this.TsRewire.Size = new System.Drawing.Size(609, 389);
                this.TsRewire.TabIndex = 2;
                this.TsRewire.Text = "ReWire Device";
                this.TsRewire.UseVisualStyleBackColor = true;
                // 
                // LabelRewireWarning
                // 
                this.LabelRewireWarning.Location = new System.Drawing.Point(11, 324);
                this.LabelRewireWarning.Name = "LabelRewireWarning";
                this.LabelRewireWarning.Size = new System.Drawing.Size(421, 54);
                this.LabelRewireWarning.TabIndex = 19;
                // 
                // CmdStartRewireAppNow
                // 
                this.CmdStartRewireAppNow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
                this.CmdStartRewireAppNow.AutoSize = true;
                this.CmdStartRewireAppNow.BackColor = System.Drawing.Color.Cyan;
                this.CmdStartRewireAppNow.Location = new System.Drawing.Point(495, 320);
                this.CmdStartRewireAppNow.Name = "CmdStartRewireAppNow";
                this.CmdStartRewireAppNow.Size = new System.Drawing.Size(99, 25);
                this.CmdStartRewireAppNow.TabIndex = 41;
                this.CmdStartRewireAppNow.Text = "Start it now";
                this.CmdStartRewireAppNow.Click += new System.EventHandler(this.CmdStartRewireAppNow_Click);
                // 
                // TvDevices
                // 
                this.TvDevices.HideSelection = false;
                this.TvDevices.Location = new System.Drawing.Point(11, 11);
                this.TvDevices.Name = "TvDevices";
                this.TvDevices.Size = new System.Drawing.Size(583, 303);
                this.TvDevices.TabIndex = 3;
                this.TvDevices.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TvDevices_NodeMouseClick);
                // 
                // CmdCancel
                // 
                this.CmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.CmdCancel.Location = new System.Drawing.Point(549, 451);
                this.CmdCancel.Name = "CmdCancel";
                this.CmdCancel.Size = new System.Drawing.Size(66, 25);
                this.CmdCancel.TabIndex = 5;
                this.CmdCancel.Text = "Cancel";
                this.CmdCancel.Click += new System.EventHandler(this.CmdCancel_Click);
                // 
                // CmdOK
                // 
                this.CmdOK.Location = new System.Drawing.Point(477, 451);
                this.CmdOK.Name = "CmdOK";
                this.CmdOK.Size = new System.Drawing.Size(66, 25);
                this.CmdOK.TabIndex = 4;
                this.CmdOK.Text = "OK";
                this.CmdOK.Click += new System.EventHandler(this.CmdOK_Click);
                // 
                // LabelPrompt
                // 
                this.LabelPrompt.AutoSize = true;
                this.LabelPrompt.Location = new System.Drawing.Point(10, 6);
                this.LabelPrompt.Name = "LabelPrompt";
                this.LabelPrompt.Size = new System.Drawing.Size(278, 13);
                this.LabelPrompt.TabIndex = 18;
                this.LabelPrompt.Text = "Select the MIDI destination to use when playing this track";
                // 
                // DlgSelInstr
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.AcceptButton = this.CmdOK;
                this.CancelButton = this.CmdCancel;
                this.ClientSize = new System.Drawing.Size(619, 483);
                this.Controls.Add(this.LabelPrompt);
                this.Controls.Add(this.TsMidiOut);
                this.Controls.Add(this.CmdCancel);
                this.Controls.Add(this.CmdOK);
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.Name = "DlgSelInstr";
                this.ShowInTaskbar = false;
                this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                this.TsMidiOut.ResumeLayout(false);
                this.TsSynthesizer.ResumeLayout(false);
                this.TsSynthesizer.PerformLayout();
                this.FrameProg.ResumeLayout(false);
                this.TsRewire.ResumeLayout(false);
                this.TsRewire.PerformLayout();
                this.ResumeLayout(false);
                this.PerformLayout();
        }/*DlgSelInstr::InitializeComponent*/
        #endregion
        /// <summary>
        /// ReWire notifications that arrived while the dialog was inactive are applied here,
        /// through PanelAppStateChange, on the next activation.
        /// </summary>
        protected override void OnActivated(System.EventArgs e)
        {
            m_fActivated = true;
            if (m_fUpdateRewireDevices)
                PanelAppStateChange();
            }

        /// <summary>
        /// Clearing m_fActivated makes PanelAppStateChange defer tree refreshes until the dialog is
        /// active again.
        /// </summary>
        protected override void OnDeactivate(System.EventArgs e)
        {
            m_fActivated = false;
        }

        //************************************************** DlgSelInstr::ShowDlg
        // 
        // Call this immediately after "new DlgSelInstr()" to display the dialog.
        //
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ShowDlg(ref int  iSynth, ref int  iBankProg, int iTrack,
                            int flags, string strCaption)
        {
            // Writes an entry log record; the matching exit record after the modal loop logs the
            // result and m_fCancel.
            LogUtil1.LogEntryCoded(200, 1, iSynth, iBankProg, iTrack, flags, strCaption);

            // Set member variables to their initial values

            SetSynthCur(iSynth);
            // SetSynthCur runs first, so a VSTi chosen earlier is already open before any lists
            // are filled.
            m_iBankProg      = iBankProg;
            m_flagsSelInstr  = flags;
            m_iTrack         = iTrack;
            m_fShowPatchlibDialog = false;

            // Fill in all the controls
            CmdOK.Enabled = false;
            // Events stay suppressed through the whole initial fill and are turned back on only
            // after the starting tab is populated.
            m_fIgnoreEvents = true;

            // Tests the BankProgOnly bit directly. For example, flags 0x01 gives ~flags & 1 == 0,
            // which hides the synth controls; flags 0x04 gives 1, which shows them.
            var fRequestedSynthSel = (~m_flagsSelInstr & 1) != 0;
            LabelMidiPrompt.Visible = fRequestedSynthSel;
            LabelSynthesizer.Visible = fRequestedSynthSel;
            ComboSynth.Visible = fRequestedSynthSel;
            LabelMidiOutPort.Visible = fRequestedSynthSel;
            MidiOutPortName.Visible = fRequestedSynthSel;

            if (!fRequestedSynthSel)
            {
                // With only bank/prog selection allowed, the ReWire tab is taken out of the tab
                // control so the user can't pick a device.
                TsMidiOut.Controls.Remove(this.TsRewire);
            }

            m_fUpdateRewireDevices = false; // So we don't spuriously do FillRewireDevices more than once.
            CmdStartRewireAppNow.Visible = false;

            // The defaults are read into fields so the checkbox handlers can change them freely;
            // they are written back only on OK in global mode.
            m_iSynthDefault = SynthMgr.GetDefaultSynth();
            m_fForceAllTracksToDefaultBank = RegUtilAs.TestRegBit(0x48);
            m_iBankProgDefault = SynthMgr.GetDefaultBankProg();

            UiCtrl.SetCtrlCaption(this, strCaption);

            // Chooses the starting ReWire selection: the device of the given synth, or else the
            // device the track names, or -1 when neither exists, which sends the dialog to the
            // synthesizer tab.
            if (m_iSynth != -1)             // If they chose this already.
                m_iDevBusChanSelected  = (int)RewireUtil.DevBusChanOfSynth(m_iSynth);
            else
            {
                var strDev = RewireUtil.DevNameOfTrack(iTrack);
                if (!string.IsNullOrEmpty(strDev))
                    m_iDevBusChanSelected = (int)RewireUtil.DevOfName(strDev);
                else
                    m_iDevBusChanSelected = -1;
            }

            if (m_iDevBusChanSelected != -1)
                SelectInitialRewire();
            else
                SelectInitialSynth();

            m_fIgnoreEvents = false;

            // Registering the dialog lets RewireUtil call PanelAppStateChange while the modal loop
            // runs; the form is unregistered as soon as ShowDialog returns.
            RewireUtil.RegisterDlgSelInstr(this);
            // Starting in the cancelled state makes any close other than OK, such as Escape or the
            // title bar, count as a cancel.
            m_fCancel = true;

            ShowDialog();

            RewireUtil.RegisterDlgSelInstr(null);

            // Get the return value

            if (!m_fCancel)
            {
                // The ref parameters change only on OK, so on cancel the caller keeps its own
                // iSynth and iBankProg.
                iSynth = m_iSynth;
                iBankProg = m_iBankProg;

                if ((m_flagsSelInstr & FLAGS_SELINST_Global) != 0)
                {
                    SynthMgr.SetDefaultSynth(m_iSynthDefault);
                    SynthMgr.SetDefaultBankProg(m_iBankProgDefault);
                    RegUtilAs.SetRegBitTo(0x48, m_fForceAllTracksToDefaultBank);
                }
            }
            // This sync runs on both OK and cancel, because the synth combo handler may already
            // have unloaded the track's effects.
            DXUtil.SyncPortsAndSynthsWithVstis();
            LogUtil1.LogEntryCoded(200, 2, iSynth, iBankProg, m_fCancel);

            if (m_fShowPatchlibDialog)
                SynthMgr.SynthShowPatchlibDialog(m_iSynth);

            return !m_fCancel;
        }//DlgSelInstr::ShowDlg***********************

        //************************************************** DlgSelInstr::PanelAppStateChange
        // The Rewire mothership has changed in some way, so we should update the dialog
        // if it exists.
        //
        public void PanelAppStateChange()
        {
            // The tree is refreshed at once only when the dialog is active and the ReWire tab is
            // showing; otherwise the refresh waits for the next activation, or happens when the
            // user switches to that tab.
            if (m_fActivated && TsMidiOut.SelectedIndex == TAB_Rewire)
                FillRewireDevices();
            else
                m_fUpdateRewireDevices = true;
        }//DlgSelInstr::PanelAppStateChange

        


        //************************************************** DlgSelInstr::SetSynthCur
        //
        private void SetSynthCur(int iSynth)
        {
            m_iSynth = iSynth;
            // A VSTi synth is opened as soon as it becomes current, so its bank and program lists
            // can be filled.
            IVstEffect pvstEffect = DXUtil.VstOfISynth(iSynth);
            if (pvstEffect != null)
                Rtas.OpenVsti(pvstEffect);
        }//DlgSelInstr::SetSynthCur

        //************************************************** DlgSelInstr::SelectInitialSynth
        //
        private void SelectInitialSynth()
        {
            // Selecting the tab in code doesn't by itself fill the synth tab, so FillSynthList is
            // called directly.
            TsMidiOut.SelectedIndex = TAB_Synthesizer;
            FillSynthList();
        }//DlgSelInstr::SelectInitialSynth

        //************************************************** DlgSelInstr::SelectInitialRewire
        //
        private void SelectInitialRewire()
        {
            TsMidiOut.SelectedIndex = TAB_Rewire;
            FillRewireDevices();
        }//DlgSelInstr::SelectInitialRewire

        

        //************************************************** DlgSelInstr::FillSynthList
        //
        private void FillSynthList()
        {
            // The base flag is 1, and 65 adds bit 64 when a MIDI manager handler is installed; the
            // meaning of these bits belongs to SynthMgr.FillSynthList.
            int  flags = 1;
            if (AddinMgr.g_handlerMidiMgr != null)
                flags = 65;

            SynthMgr.FillSynthList(null, ComboSynth, flags, m_iSynth);
            // If the caller passed no synth, the stored default becomes current once the list is
            // filled.
            if (m_iSynth == -1)
                SetSynthCur(m_iSynthDefault);

            // With no MIDI out device, OK stays disabled and warning string 433 is shown, so the
            // dialog can't return a synth.
            if (SynthMgr.MidiOutDeviceCount() <= 0)
            {
                LabelMidiOutWarning.Text = RsrcUtl.StringRsrc0(433);
                CmdOK.Enabled = false;
            }
            else
                CmdOK.Enabled = true;

            SetMidiOutPortNameField();
            // FillBanks must run after the port field is set and before SetCheckboxes, because
            // SetCheckboxes reads the bank and program selections it leaves behind.
            FillBanks(m_iBankProg);
            SetCheckboxes();

            if (SynthMgr.MidiOutDeviceCount() <= 0)
            {
                LabelMidiOutWarning.Text = RsrcUtl.StringRsrc0(433);
                CmdOK.Enabled = false;
            }
            else
                CmdOK.Enabled = true;
        }//DlgSelInstr::FillSynthList

        //************************************************** DlgSelInstr::FillRewireDevices
        //
        private void FillRewireDevices()
        {
            string pchError = null;
            // When RequiresRewire reports a condition, only that message and the catalog text are
            // shown, and the device tree isn't filled.
            if (AddinMgr.RequiresRewire(ref pchError))
                ShowRewireWarning(pchError + PageMgr.SelectCatalogFromView());
            else
            {
                // The tree is filled with the current m_iDevBusChanSelected as the one to
                // preselect; any error text it returns goes to the warning label.
                RewireUtil.FillTvDevices(TvDevices, 1, m_iDevBusChanSelected, ref pchError);
                ShowRewireWarning(pchError);
            }

            // A preselected node is run through TvDevicesSelectNode again to decide whether OK can
            // be enabled; its result goes to a local variable and leaves m_iDevBusChanSelected
            // unchanged.
            var tvNodeSelected = TvDevices.SelectedNode;
            if (tvNodeSelected != null)
            {
                    string pchError2 = null;
                    int iDevBusChan = 0;
                    RewireUtil.TvDevicesSelectNode(tvNodeSelected, 1, null,
                                                ref pchError2, ref iDevBusChan);

                    ShowRewireWarning(pchError2);
                    CmdOK.Enabled = iDevBusChan != -1 ? true : false;
            }

            // The deferred-refresh flag is cleared here because the tree has just been rebuilt.
            m_fUpdateRewireDevices = false;
        }//DlgSelInstr::FillRewireDevices

        //*********************************************** DlgSelInstr::FillBanks
        // Popuate the banks list.
        //    iBankProg is the currently-selected bank+prog, or -1 for none
        //
        private void FillBanks(int iBankProg)
        {
            // Saving and restoring the previous value instead of setting false keeps events
            // suppressed when a caller, such as ShowDlg or the synth combo handler, already
            // suppressed them.
            var fIgnoreEventsOrg = m_fIgnoreEvents;
            m_fIgnoreEvents = true;

            var flags = 0;
            // Bank list flag 2 applies when the caller asks for drums only, or when a soundfont
            // synth's drum channel is this track's channel.
            if ((m_flagsSelInstr & FLAGS_SELINST_DrumsOnly) != 0)
                flags = 2;

            if (SynthMgr.SynthIsSfont(m_iSynth) && TrkUtil.TrackChan(m_iTrack) == SynthMgr.SynthDrumChan(m_iSynth))
                flags = 2;

            SynthMgr.FillBankList(ComboBank, m_iSynth, flags | 1);

            int iBankSel = 0;

            int iProgSel = 0;
            // With no bank/prog given, a non-VSTi uses list entry 1 if a default bank/prog exists;
            // otherwise entry 0 is used, meaning no MIDI bank, and m_iBankProg resets to -1.
            if (iBankProg < 0)          
            {
                if (!DXUtil.SynthIsVsti(m_iSynth) && SynthMgr.GetDefaultBankProg() != -1)
                {
                    UiCtrl.SetCtrlListIndex(ComboBank, 1);     // Drums or Genera MIDI?
                    iBankSel = (int)UiCtrl.ItemDataOfIndex(ComboBank, 1);
                }
                else
                {
                    UiCtrl.SetCtrlListIndex(ComboBank, 0);
                    iBankSel = -1;  // Don't specify a MIDI bank.
                    m_iBankProg      = -1;
                }
            }
            else
            {
                // If the decoded bank isn't in the list, entry 0 is selected, and iBankSel is then
                // re-read from the selection so FillProgs gets the bank actually shown.
                TrkUtil.DecodeBankProg(iBankProg, ref iBankSel, ref iProgSel);
                UiCtrl.SetListIndexOfItemData(ComboBank, iBankSel);
                if (ComboBank.SelectedIndex < 0)
                    UiCtrl.SetCtrlListIndex(ComboBank, 0);
                iBankSel = (int)UiCtrl.ItemDataOfSelectedIndex(ComboBank);
            }
            FillProgs(iBankSel, iBankProg);

            LabelMidiOutPort.Visible = true;
            MidiOutPortName.Visible  = true;

            // The button text sets the click action: for a VSTi it opens the properties path in
            // CmdHelpPatchlib_Click, and for other synths it opens the patch library help page.
            if (DXUtil.SynthIsVsti(m_iSynth))
            {
                CmdHelpPatchlib.Text = SZ_EditVstiProperties;
                CmdHelpPatchlib.Size = new Size(130,25);
            }
            else
            {
                CmdHelpPatchlib.Text = "How to create a patch library for this synthesizer";
                CmdHelpPatchlib.Size = new Size(260,25);
            }
            CmdHelpPatchlib.Visible = true;

            m_fIgnoreEvents = fIgnoreEventsOrg;
        }//DlgSelInstr::FillBanks

        //*********************************************** DlgSelInstr::FillProgs
        // iBankProg is the currently-selected bank+prog, or -1 for none
        //
        private void FillProgs(int iBank, int iBankProg)
        {
            // Uses the same save/restore pattern as FillBanks, so events are suppressed only as
            // long as this method runs.
            var fIgnoreEventsOrg = m_fIgnoreEvents;
            m_fIgnoreEvents = true;

            var flags = 0;
            // Program list flag 8 follows the same drums-only and soundfont drum-channel rule that
            // FillBanks applies with flag 2.
            if ((m_flagsSelInstr & FLAGS_SELINST_DrumsOnly) != 0)
                flags = 8;

            if (SynthMgr.SynthIsSfont(m_iSynth) && TrkUtil.TrackChan(m_iTrack) == SynthMgr.SynthDrumChan(m_iSynth))
                flags = 8;

            TextNoBankForVsti.Visible = false;
            LbProgChange.Visible = false;

            // A bank of -1 means no MIDI bank, so the program frame is hidden; a VSTi shows a text
            // note in the same area instead, and the two controls occupy overlapping space.
            if (iBank >= 0)
            {
                SynthMgr.FillProgList(LbProgChange, m_iSynth, iBank, flags, 0);
                LbProgChange.Visible = true;
                // Without a bank/prog the first program is selected; otherwise the program whose
                // item data equals the combined value is selected.
                if (iBankProg < 0)
                    UiCtrl.SetCtrlListIndex(LbProgChange, 0);
                else
                    UiCtrl.SetListIndexOfItemData(LbProgChange, iBankProg);
                FrameProg.Visible = true;
            }
            else
            {
                FrameProg.Visible = false;
                if (DXUtil.SynthIsVsti(m_iSynth))
                    TextNoBankForVsti.Visible = true;
            }
            m_fIgnoreEvents = fIgnoreEventsOrg;
        }//DlgSelInstr::FillProgs
        //*********************************************** DlgSelInstr::BankProgCur
        // Return the current selected bank|prog
        //
        private int BankProgCur()
        {
            // Returns -1 when the bank item data is -1 or no program is selected; otherwise it
            // returns the program item's data, which is a combined bank and program value.
            var iBankProg = -1;
            var iBank = (int)UiCtrl.ItemDataOfSelectedIndex(ComboBank);
            if (iBank != -1)
            {
                int iSelection = LbProgChange.SelectedIndex;
                if (iSelection >= 0)
                    iBankProg = (int)UiCtrl.ItemDataOfIndex(LbProgChange, iSelection);
            }
            return iBankProg;

        }//DlgSelInstr::BankProgCur


        //************************************************** DlgSelInstr::SetMidiOutPortNameField
        // Set the MidiOutPortName field to the name of the output port
        // corresponding to the synthesizer that is selected in ComboSynth.
        //
        private void SetMidiOutPortNameField()
        {
            var strName = "";
            // A VSTi shows its class name, prefixed with "(fx) " for an effect VSTi, instead of a
            // port name; the leading space added below pads the text inside the label border.
            if (DXUtil.SynthIsVsti(m_iSynth))
            {
                strName = AsK.STR_VSTi_FRIENDLY_CLASSNAME;
                if (DXUtil.SynthIsVstiFX(m_iSynth))
                    strName = "(fx) " + strName;
            }
            else
                strName = SynthMgr.PortName(SynthMgr.PortOfSynth(m_iSynth));
            UiCtrl.SetCtrlCaption(MidiOutPortName, " " + strName);
        }//DlgSelInstr::SetMidiOutPortNameField*****

        //************************************************** DlgSelInstr::SetCheckboxes
        //
        private void SetCheckboxes()
        {
            // Stored bit 195 works inverted: when set, preview is off. CheckPreviewSound_Click and
            // LbProgChange_SelectedIndexChanged read it the same way.
            var fPlaySound = RegUtilAs.TestRegBit(195) ? false : true;

            UiCtrl.SetCheckBox(CheckPreviewSound,     fPlaySound);
            if ((m_flagsSelInstr & FLAGS_SELINST_Global) != 0)
            {
                var fIgnoreEventsOrg = m_fIgnoreEvents;
                m_fIgnoreEvents = true;

                // The default checkboxes form a chain: the bank can match only when this synth is
                // the default, and the program can be chosen as default only when the bank already
                // matches.
                var b = (m_iSynthDefault == m_iSynth && m_iSynth != -1);

                // Masking with -128 drops the low seven program bits, so only the bank is
                // compared. For example, 0x105 ^ 0x17F = 0x07A, and 0x07A & -128 = 0, so the banks
                // match.
                var fBankProgSame = b && ((BankProgCur() ^ m_iBankProgDefault) & -128) == 0;  // Compare the bank
                var fBankProgSame2 = b && m_iBankProgDefault == BankProgCur();           // Compare the bank and program
                UiCtrl.SetCheckBox(CheckDefaultSynth,     b);
                UiCtrl.SetCheckBox(CheckDefaultBank,      fBankProgSame);
                UiCtrl.SetCheckBox(CheckDefaultBankProg,  fBankProgSame2);
                UiCtrl.SetCheckBox(CheckForceAllTracksToDefaultBank, m_fForceAllTracksToDefaultBank);
                CheckDefaultSynth.Enabled = m_iSynth != -1 ? true : false;
                CheckDefaultBank.Enabled = b;
                CheckDefaultBankProg.Enabled = fBankProgSame;
                m_fIgnoreEvents = fIgnoreEventsOrg;
            }
            else
            {
                // Outside global mode the default settings can't be changed, so their checkboxes
                // are hidden.
                CheckDefaultSynth.Visible = false;
                CheckDefaultBank.Visible = false;
                CheckDefaultBankProg.Visible = false;
                CheckForceAllTracksToDefaultBank.Visible = false;
            }
        }//DlgSelInstr::SetCheckboxes

        //***************************************************** DlgSelInstr::ShowRewireWarning
        //
        private void ShowRewireWarning(string strText)
        {
            LabelRewireWarning.Text = strText;
            // An empty or null message hides the label, so earlier warnings disappear.
            LabelRewireWarning.Visible = (string.IsNullOrEmpty(strText) ? false : true);
        }//DlgSelInstr::ShowRewireWarning

        //***************************************************** DlgSelInstr::PlayNote
        // Play a short note to demonstrate the instrument.
        //
        private void PlayNote(int iBankProg, int iNote)
        {
            // The note plays on the track's channel through the current synth's port, with the
            // chosen bank/prog.
            SynthMgr.PlayNote1(SynthMgr.PortOfSynth(m_iSynth), iBankProg, TrkUtil.TrackChan(m_iTrack),
                                       iNote, 64, 250);
        }//DlgSelInstr::PlayNote

        #region Event Handlers

        //***************************************************** DlgSelInstr::CmdHelpPatchlib_Click
        //
        private void CmdHelpPatchlib_Click(object sender, System.EventArgs e)
        {
            // The button text decides the action. For a VSTi the dialog closes as if OK were
            // pressed, and the properties dialog opens after ShowDialog returns, but only if OK
            // wasn't turned into a cancel.
            if (CmdHelpPatchlib.Text == SZ_EditVstiProperties)
            {
                CmdOK_Click(null, null); // let processing be similar to closing OK
                if (!m_fCancel)
                    m_fShowPatchlibDialog = true;
            }
            else
                PageMgr.ShowHtmlHelpInNewWindow(@"help2#PatchLib");
        }//DlgSelInstr::CmdHelpPatchlib_Click********

        //***************************************************** DlgSelInstr::CheckDefaultBank_Click
        //
        private void CheckDefaultBank_Click(object sender, System.EventArgs e)
        {
            // The handlers act only when a box becomes checked; unchecking changes nothing, and
            // SetCheckboxes later redraws each box from the stored defaults.
            if (!m_fIgnoreEvents && UiCtrl.TestCheckBox(CheckDefaultBank))
            {
                var iBankProg = -1;
                int iSelection = LbProgChange.SelectedIndex;    // Get the currently-selected program
                if (iSelection >= 0)
                    iBankProg = (int)UiCtrl.ItemDataOfIndex(LbProgChange, iSelection);

                // Clearing the low seven bits stores the bank with program 0. For example, 0x105
                // becomes 0x100.
                m_iBankProgDefault = iBankProg & -128;
                SetCheckboxes();
            }
        }//DlgSelInstr::CheckDefaultBank_Click

        //***************************************************** DlgSelInstr::CheckDefaultBankProg_Click
        //
        private void CheckDefaultBankProg_Click(object sender, System.EventArgs e)
        {
            if (!m_fIgnoreEvents && UiCtrl.TestCheckBox(CheckDefaultBankProg))
            {
                var  iBankProg = -1;
                int iSelection = LbProgChange.SelectedIndex;    // Get the currently-selected program
                if (iSelection >= 0)
                    iBankProg = (int)UiCtrl.ItemDataOfIndex(LbProgChange, iSelection);

                m_iBankProgDefault = iBankProg;
                SetCheckboxes();
            }
        }//DlgSelInstr::CheckDefaultBankProg_Click

        //***************************************************** DlgSelInstr::CheckPreviewSound_Click
        //
        private void CheckPreviewSound_Click(object sender, System.EventArgs e)
        {
            if (!m_fIgnoreEvents)
            {
                // The stored bit is the inverse of the box: checking the box clears bit 195 and
                // turns preview on.
                var b = UiCtrl.TestCheckBox(CheckPreviewSound) ? false : true;
                RegUtilAs.SetRegBitTo(195, b);
                SetCheckboxes();
            }
        }//DlgSelInstr::CheckPreviewSound_Click

        //***************************************************** DlgSelInstr::CheckDefaultSynth_Click
        //
        private void CheckDefaultSynth_Click(object sender, System.EventArgs e)
        {
            if (!m_fIgnoreEvents && UiCtrl.TestCheckBox(CheckDefaultSynth))
            {
                m_iSynthDefault = m_iSynth;
                // Choosing a new default synth resets the default bank/prog to 0, so the bank and
                // program boxes come out unchecked until they are picked again.
                m_iBankProgDefault = 0; // Set it to General MIDI
                SetCheckboxes();
            }
        }//DlgSelInstr::CheckDefaultSynth_Click

        //***************************************************** DlgSelInstr::CheckForceAllTracksToDefaultBank_Click
        //
        private void CheckForceAllTracksToDefaultBank_Click(object sender, System.EventArgs e)
        {
            if (!m_fIgnoreEvents)
                m_fForceAllTracksToDefaultBank = UiCtrl.TestCheckBox(CheckForceAllTracksToDefaultBank);
        }//DlgSelInstr::CheckForceAllTracksToDefaultBank_Click

        //***************************************************** DlgSelInstr::LbProgChange_SelectedIndexChanged
        //
        private void LbProgChange_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!m_fIgnoreEvents)
            {
                // SetCheckboxes runs first, so the default boxes show the new program before the
                // preview note plays.
                SetCheckboxes();
                if (!RegUtilAs.TestRegBit(195))
                {
                    var iBankProg = (int)UiCtrl.ItemDataOfSelectedIndex(LbProgChange);
                    // Most tracks play a single note 60; tracks whose staff style is 25 or whose
                    // kind is 1 play notes 35, 38, 47 and 50 instead, with a 50-unit event-pumping
                    // wait between them.
                    if ((int)TrkUtil.TrackStaffStyle(m_iTrack) != 25 && TrkUtil.TrackKind(m_iTrack) != 1)
                        PlayNote(iBankProg, 60);
                    else
                    {   // For a playable guitar or drum track, play a 4-note chord to show off the instrument.
                        PlayNote(iBankProg, 35);
                        PageMgr.WaitWithEvents(50);
                        PlayNote(iBankProg, 38);
                        PageMgr.WaitWithEvents(50);
                        PlayNote(iBankProg, 47);
                        PageMgr.WaitWithEvents(50);
                        PlayNote(iBankProg, 50);
                    }
                }
            }
        }//DlgSelInstr::LbProgChange_SelectedIndexChanged********

        //***************************************************** DlgSelInstr::ComboSynth_SelectedIndexChanged
        //
        private void ComboSynth_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!m_fIgnoreEvents)
            {
                // Events stay suppressed for the whole handler, because FillSynthList and
                // FillBanks below change the combo and list selections.
                m_fIgnoreEvents = true;

                int  iSynth = (int)UiCtrl.ItemDataOfSelectedIndex(ComboSynth);

                // If this is a VSTi FX, delete all its effect instances from its track. Unloading it will
                // change its VSTi synth number.

                if (m_iTrack > 0)
                {
                    // Must be read before EffUnloadTrack, since unloading can change which synth
                    // number m_iSynth refers to.
                    bool fWasVstiFx = DXUtil.SynthIsVstiFX(m_iSynth);
                    DXUtil.EffUnloadTrack(m_iTrack);
                    DXUtil.SyncPortsAndSynthsWithVstis();
                    if (fWasVstiFx)
                    {// We changed a VSTfx to a VSTi, so re-arrange the list
                        m_iSynth = iSynth >= 0 ? iSynth : -1;
                        FillSynthList();
                    }
                }

                // Item data -2 is the entry that opens DlgAddSynth; a new synth refills the list,
                // and the combo is then re-pointed at the new synth, or back to the old one.
                if (iSynth == -2)
                {
                    bool fPatchlibDialog = false;
                    var pdlgAddSynth = new DlgAddSynth();
                    MDI.SetTopLeftWithinMDI(pdlgAddSynth, this, 4, 4);
                    pdlgAddSynth.ShowDlg(-1, ref iSynth, ref fPatchlibDialog);
                    if (iSynth >= 0)
                        FillSynthList();

                    m_fIgnoreEvents = true;
                    UiCtrl.SetListIndexOfItemData(ComboSynth, iSynth >= 0 ? iSynth : m_iSynth);
                    m_fIgnoreEvents = false;

                    // A cancelled add returns here, leaving the previous synth current;
                    // m_fIgnoreEvents was already reset just above.
                    if (iSynth < 0)
                        return;     // If they canceled this, don't change anything above.

                    if (fPatchlibDialog)
                        SynthMgr.SynthShowPatchlibDialog(iSynth);
                }

                SetSynthCur(iSynth);

                SetMidiOutPortNameField();
                bool fEnableBank = (m_iSynth == -1) ? false : true;

                if (fEnableBank)
                {
                    // A VSTi starts with bank/prog -1, which selects no bank and shows the VSTi
                    // note; other synths start at 0.
                    m_iBankProg = DXUtil.SynthIsVsti(m_iSynth) ? -1 : 0; // Automatic for VSTi's
                    FillBanks(m_iBankProg);
                }
                else
                {
                    // With no synth chosen (-1), every bank and program control is hidden, and
                    // preview is hidden too.
                    FrameProg.Visible = false;
                    TextNoBankForVsti.Visible = false;
                    CmdHelpPatchlib.Visible = false;
                }

                LabelBank.Visible = fEnableBank;
                ComboBank.Visible = fEnableBank;
                CheckPreviewSound.Visible = fEnableBank;

                SetCheckboxes();
                m_fIgnoreEvents = false;
            }
        }//DlgSelInstr::ComboSynth_SelectedIndexChanged

        //***************************************************** DlgSelInstr::ComboBank_SelectedIndexChanged
        //
        private void ComboBank_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!m_fIgnoreEvents)
            {
                // The previous program is read before the bank change takes effect, so it can be
                // carried over to the new bank.
                int  iBankProg = BankProgCur();

                int  iBankSel = (int)UiCtrl.ItemDataOfSelectedIndex(ComboBank);
                if (iBankSel >= 0)
                {
                    // Keeps the program number across banks. For example, 0x105 with a new bank of
                    // 3 becomes BankProg(3, 0x105 & 0x7F), which is BankProg(3, 5). With no
                    // program selected, program 0 is used.
                    if (iBankProg < 0)
                        iBankProg = 0;  // Keep the same program
                    iBankProg = TrkUtil.BankProg(iBankSel, iBankProg & 0x7F);
                }
                // A bank below 0 passes the value through unchanged, and FillProgs then hides the
                // program list.
                FillProgs(iBankSel, iBankProg);

                SetCheckboxes();
            }
        }//DlgSelInstr::ComboBank_SelectedIndexChanged

        //***************************************************** DlgSelInstr::CmdCancel_Click
        //
        private void CmdCancel_Click(object sender, System.EventArgs e)
        {
            // CmdCancel also has DialogResult.Cancel, so the form would close anyway; setting the
            // flag explicitly keeps ShowDlg's result right.
            m_fCancel = true;
            Close();
        }//DlgSelInstr::CmdCancel_Click

        //***************************************************** DlgSelInstr::CmdOK_Click
        // User clicked OK.
        // If user didn't select a track instrument, set m_fCancel true.
        //
        private void CmdOK_Click(object sender, System.EventArgs e)
        {
            m_fCancel = false;
            // The bank/prog is captured even on the ReWire tab; ShowDlg returns it together with
            // whichever synth ends up current.
            m_iBankProg = BankProgCur();

            int  iTabSelected = TsMidiOut.SelectedIndex;

            // If they changed the synth from what they chose initially, delete VST-FX's in this track.

            if (!DXUtil.SynthIsVstiFX(m_iSynth))
            {
                var iTrack = m_iTrack;
                if (iTrack > 0)
                    DXUtil.EffDeleteEffRefsFromTrack(iTrack);
            }

            // Save the values chosen by the user if they chose Rewire

            if (iTabSelected == TAB_Rewire)
            {
                // OK with no device selected on the ReWire tab is reported to the caller as a
                // cancel.
                if (m_iDevBusChanSelected == -1)
                    m_fCancel = true;
                else
                {
                    DXUtil.EffUnloadTrack(m_iTrack);    // Because we're changing our VST to a Rewire device.
                    // Maps the chosen device to an existing synth, and creates one if none exists,
                    // so ShowDlg can return a synth number for ReWire as well.
                    SetSynthCur(RewireUtil.SynthOfDevBusChan(m_iDevBusChanSelected));

                    if (m_iSynth == -1)
                        m_iSynth = RewireUtil.CreateSynth(m_iDevBusChanSelected);
                }
            }
            Close();
        }//DlgSelInstr::CmdOK_Click

        //***************************************************** DlgSelInstr::CmdStartRewireAppNow_Click
        // Just start the currently-selected device's server.
        //
        private void CmdStartRewireAppNow_Click(object sender, System.EventArgs e)
        {
            // Writes the value 1 to property 21 of the device saved by the last node click; the
            // button is hidden afterwards because the request has been sent.
            if (RewireUtil.RewireServer() != null)
            {
                RewireUtil.RewireServer().SetPropInt(m_iDevStartServer,
                        21, 1);
                CmdStartRewireAppNow.Visible = false;
            }
        }//DlgSelInstr::CmdStartRewireAppNow_Click

        //***************************************************** DlgSelInstr::TsMidiOut_SelectedIndexChanged
        //
        private void TsMidiOut_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (TsMidiOut.SelectedIndex == TAB_Synthesizer)
                FillSynthList();
            else
            {
                CmdOK.Enabled = false;
                FillRewireDevices();
                TvDevices.Focus();
            }
        }//DlgSelInstr::TsMidiOut_SelectedIndexChanged

        //***************************************************** DlgSelInstr::TvDevices_NodeMouseClick
        // The user clicked on a ReWire device.
        //
        private void TvDevices_NodeMouseClick(object sender,
        System.Windows.Forms.TreeNodeMouseClickEventArgs e)
        {
            string pchError = null;
            var pserver = RewireUtil.RewireServer();
            if (pserver != null)
            {
                // Passing m_iDevBusChanSelected by ref updates the dialog's selection directly; -1
                // leaves OK disabled.
                RewireUtil.TvDevicesSelectNode(e.Node, 1,
                    null, ref pchError, ref m_iDevBusChanSelected);

                ShowRewireWarning(pchError);
                CmdOK.Enabled = m_iDevBusChanSelected != -1 ? true : false;

                RewireUtil.RevealDevice(m_iDevBusChanSelected);

                CmdStartRewireAppNow.Visible = false;

                if (!string.IsNullOrEmpty(pchError))
                { // see if the server is active, if not, offer to start it.
                    // Unboxing Tag as int requires every node to carry a boxed int; otherwise the
                    // cast throws.
                    m_iDevStartServer =  (int)RewireUtil.DevOfDevBus((int)e.Node.Tag);
                    int dwTemp;
                    // The start button is offered only when the property can't be read, which
                    // happens when PropInt returns 0.
                    var fGotState = pserver.PropInt(m_iDevStartServer, 21, out dwTemp) != 0;
                    CmdStartRewireAppNow.Visible = !fGotState;
                }
            }  // if we were able to get the rewire server
        }//DlgSelInstr::TvDevices_NodeMouseClick


        #endregion // Event Handlers

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool b)
        {
            if (b)
            {
                // The finally block makes base.Dispose run even if disposing the components
                // throws.
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
