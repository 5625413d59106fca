/*
 * Lets the user choose how the sequencer's clock relates to external MIDI devices: independent,
 * following an external master, or driving other devices. The dialog keeps no copy of the options.
 * Each click handler edits the bit mask from SyncMode.Get and then calls UpdateCtrls, which reads
 * the mask back to check, show and enable controls. ShowDlg opens the dialog: it resets a tap-sync
 * mode, remembers the starting mask and fills the fields before showing the form modally.
 * CmdOK_Click checks and stores the slave offset, port, master wait time and frame rate, then
 * closes.
 */
namespace astudio
{
  using System;
  using System.Drawing;
  using System.ComponentModel;
  using System.Windows.Forms;
  using AsBase;

  /// <summary>
  /// Summary description for DlgSync.
  /// </summary>
  public class DlgSync : System.Windows.Forms.Form
  {
    /// <summary>
    /// Owns ToolTip1 and is released through acpu.
    /// </summary>
    private IContainer components;

    #region generated Windows Forms code
    private UiFrame1 FrameSlave;
    private RadioButton OptionSlaveSync_MtcSmpte;
    private RadioButton OptionSlaveSync_MidiBeatClock;
    private RadioButton OptionSlaveSync_Auto;
    private Button CmdOK;
    private Label LabelSlavePort;
    private ComboBox ComboSlavePort;
    private CheckBox CheckSlaveClock;
    private CheckBox CheckSlaveStartStop;
    private CheckBox CheckSlaveRecTempo;
    private Label LabelTimeCodeOffset;
    private UiFrame1 FrameMaster;
    private UiFrame1 FrameFps;
    private RadioButton OptionFps_0;
    private RadioButton OptionFps_1;
    private RadioButton OptionFps_2;
    private RadioButton OptionMasterMode_MidiBeatClock;
    private RadioButton OptionMasterMode_MtcSmpte;
    private RadioButton OptionMode_Master;
    private RadioButton OptionMode_Slave;
    private RadioButton OptionMode_NoSync;
    private Label Label2;
    private TextBox TextTimeBetweenSongPosAndStart;
    private TextBox TextTimeCodeOffset;
    private Label LabelHint;
    private ToolTip ToolTip1;

    /// <summary>
    /// Runs only from Dispose with disposing true, releasing the container and with it the tooltip.
    /// </summary>
    private void acpu()
    {
      if (this.components != null)
        this.components.Dispose();
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.FrameSlave = new astudio.UiFrame1();
      this.OptionSlaveSync_MtcSmpte = new System.Windows.Forms.RadioButton();
      this.OptionSlaveSync_MidiBeatClock = new System.Windows.Forms.RadioButton();
      this.OptionSlaveSync_Auto = new System.Windows.Forms.RadioButton();
      this.CheckSlaveClock = new System.Windows.Forms.CheckBox();
      this.CheckSlaveStartStop = new System.Windows.Forms.CheckBox();
      this.CheckSlaveRecTempo = new System.Windows.Forms.CheckBox();
      this.TextTimeCodeOffset = new System.Windows.Forms.TextBox();
      this.LabelTimeCodeOffset = new System.Windows.Forms.Label();
      this.LabelSlavePort = new System.Windows.Forms.Label();
      this.ComboSlavePort = new System.Windows.Forms.ComboBox();
      this.FrameMaster = new astudio.UiFrame1();
      this.TextTimeBetweenSongPosAndStart = new System.Windows.Forms.TextBox();
      this.FrameFps = new astudio.UiFrame1();
      this.OptionFps_0 = new System.Windows.Forms.RadioButton();
      this.OptionFps_1 = new System.Windows.Forms.RadioButton();
      this.OptionFps_2 = new System.Windows.Forms.RadioButton();
      this.OptionMasterMode_MidiBeatClock = new System.Windows.Forms.RadioButton();
      this.OptionMasterMode_MtcSmpte = new System.Windows.Forms.RadioButton();
      this.Label2 = new System.Windows.Forms.Label();
      this.LabelHint = new System.Windows.Forms.Label();
      this.OptionMode_Master = new System.Windows.Forms.RadioButton();
      this.OptionMode_Slave = new System.Windows.Forms.RadioButton();
      this.OptionMode_NoSync = new System.Windows.Forms.RadioButton();
      this.CmdOK = new System.Windows.Forms.Button();
      this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);      
      this.SuspendLayout();

      this.FrameSlave.Controls.Add(this.LabelSlavePort);
      this.FrameSlave.Controls.Add(this.ComboSlavePort);
      this.FrameSlave.Controls.Add(this.CheckSlaveStartStop);
      this.FrameSlave.Controls.Add(this.CheckSlaveClock);
      this.FrameSlave.Controls.Add(this.CheckSlaveRecTempo);
      this.FrameSlave.Controls.Add(this.TextTimeCodeOffset);
      this.FrameSlave.Controls.Add(this.LabelTimeCodeOffset);
      this.FrameSlave.Controls.Add(this.OptionSlaveSync_Auto);
      this.FrameSlave.Controls.Add(this.OptionSlaveSync_MidiBeatClock);
      this.FrameSlave.Controls.Add(this.OptionSlaveSync_MtcSmpte);
      this.FrameSlave.Location = new System.Drawing.Point(24, 49);
      this.FrameSlave.Name = "FrameSlave";
      this.FrameSlave.Size = new System.Drawing.Size(462, 135);
      this.FrameSlave.TabIndex = 14;
      this.FrameSlave.Text = "";

      this.LabelSlavePort.Location = new System.Drawing.Point(5, 11);
      this.LabelSlavePort.Name = "LabelSlavePort";
      this.LabelSlavePort.Size = new System.Drawing.Size(116, 21);
      this.LabelSlavePort.TabIndex = 16;
      this.LabelSlavePort.Text = "MIDI Master Device:";
      
      this.ComboSlavePort.DropDownStyle = ComboBoxStyle.DropDownList;
      this.ComboSlavePort.Location = new System.Drawing.Point(121, 10);
      this.ComboSlavePort.Name = "ComboSlavePort";
      this.ComboSlavePort.Size = new System.Drawing.Size(335, 21);
      this.ComboSlavePort.TabIndex = 0;
      this.ToolTip1.SetToolTip(this.ComboSlavePort, "Device that will provide MIDI Master clock");

      this.CheckSlaveStartStop.Location = new System.Drawing.Point(8, 36);
      this.CheckSlaveStartStop.Name = "CheckSlaveStartStop";
      this.CheckSlaveStartStop.Size = new System.Drawing.Size(414, 17);
      this.CheckSlaveStartStop.TabIndex = 17;
      this.CheckSlaveStartStop.Text = "External  MIDI device controls Anvil Studio's playback start and stop ";
      this.CheckSlaveStartStop.Click += new System.EventHandler(this.CheckSlaveStartStop_Click);

      this.CheckSlaveClock.Location = new System.Drawing.Point(8, 53);
      this.CheckSlaveClock.Name = "CheckSlaveClock";
      this.CheckSlaveClock.Size = new System.Drawing.Size(414, 17);
      this.CheckSlaveClock.TabIndex = 18;
      this.CheckSlaveClock.Text = "External  MIDI device controls Anvil Studio's \"clock\" or tempo ";
      this.CheckSlaveClock.Click += new System.EventHandler(this.CheckSlaveClock_Click);

      this.CheckSlaveRecTempo.Location = new System.Drawing.Point(8, 70);
      this.CheckSlaveRecTempo.Name = "CheckSlaveRecTempo";
      this.CheckSlaveRecTempo.Size = new System.Drawing.Size(414, 17);
      this.CheckSlaveRecTempo.TabIndex = 18;
      this.CheckSlaveRecTempo.Text = "When recording, record tempo changes from master";
      this.CheckSlaveRecTempo.Click += new System.EventHandler(this.CheckSlaveRecTempo_Click);

      this.OptionSlaveSync_Auto.Location = new System.Drawing.Point(24, 89);
      this.OptionSlaveSync_Auto.Name = "OptionSlaveSync_Auto";
      this.OptionSlaveSync_Auto.Size = new System.Drawing.Size(86, 17);
      this.OptionSlaveSync_Auto.TabIndex = 19;
      this.OptionSlaveSync_Auto.Tag = 0;
      this.OptionSlaveSync_Auto.Text = "Auto-detect";
      this.ToolTip1.SetToolTip(this.OptionSlaveSync_Auto, "Listen for either Sync or SMPTE MIDI events");
      this.OptionSlaveSync_Auto.Click += new System.EventHandler(this.OptionSlaveSync_Click);

      this.OptionSlaveSync_MidiBeatClock.Location = new System.Drawing.Point(113, 89);
      this.OptionSlaveSync_MidiBeatClock.Name = "OptionSlaveSync_MidiBeatClock";
      this.OptionSlaveSync_MidiBeatClock.Size = new System.Drawing.Size(114, 17);
      this.OptionSlaveSync_MidiBeatClock.TabIndex = 20;
      this.OptionSlaveSync_MidiBeatClock.Tag = 1;
      this.OptionSlaveSync_MidiBeatClock.Text = "MIDI Beat Clock";
      this.ToolTip1.SetToolTip(this.OptionSlaveSync_MidiBeatClock, "Clock is supplied from other device's Sync (F8) MIDI events");
      this.OptionSlaveSync_MidiBeatClock.Click += new System.EventHandler(this.OptionSlaveSync_Click);

      this.OptionSlaveSync_MtcSmpte.Location = new System.Drawing.Point(227, 89);
      this.OptionSlaveSync_MtcSmpte.Name = "OptionSlaveSync_MtcSmpte";
      this.OptionSlaveSync_MtcSmpte.Size = new System.Drawing.Size(195, 17);
      this.OptionSlaveSync_MtcSmpte.TabIndex = 21;
      this.OptionSlaveSync_MtcSmpte.Tag = 2;
      this.OptionSlaveSync_MtcSmpte.Text = "MIDI Time Code (MTC SMPTE)";
      this.ToolTip1.SetToolTip(this.OptionSlaveSync_MtcSmpte, "Clock is supplied from other device's SMPTE (F1) MIDI events");
      this.OptionSlaveSync_MtcSmpte.Click += new System.EventHandler(this.OptionSlaveSync_Click);

      this.TextTimeCodeOffset.Location = new System.Drawing.Point(24, 110);
      this.TextTimeCodeOffset.Name = "TextTimeCodeOffset";
      this.TextTimeCodeOffset.Size = new System.Drawing.Size(82, 19);
      this.TextTimeCodeOffset.TabIndex = 15;
      this.TextTimeCodeOffset.Text = "";

      this.LabelTimeCodeOffset.Location = new System.Drawing.Point(121, 112);
      this.LabelTimeCodeOffset.Name = "LabelTimeCodeOffset";
      this.LabelTimeCodeOffset.Size = new System.Drawing.Size(300, 17);
      this.LabelTimeCodeOffset.TabIndex = 16;
      this.LabelTimeCodeOffset.Text = "";

      this.FrameMaster.Controls.Add(this.TextTimeBetweenSongPosAndStart);
      this.FrameMaster.Controls.Add(this.FrameFps);
      this.FrameMaster.Controls.Add(this.OptionMasterMode_MidiBeatClock);
      this.FrameMaster.Controls.Add(this.OptionMasterMode_MtcSmpte);
      this.FrameMaster.Controls.Add(this.Label2);
      this.FrameMaster.Location = new System.Drawing.Point(24, 220);
      this.FrameMaster.Name = "FrameMaster";
      this.FrameMaster.Size = new System.Drawing.Size(462, 120);
      this.FrameMaster.TabIndex = 5;
      this.FrameMaster.Text = "";

      this.TextTimeBetweenSongPosAndStart.Location = new System.Drawing.Point(364, 11);
      this.TextTimeBetweenSongPosAndStart.Name = "TextTimeBetweenSongPosAndStart";
      this.TextTimeBetweenSongPosAndStart.Size = new System.Drawing.Size(90, 19);
      this.TextTimeBetweenSongPosAndStart.TabIndex = 13;
      this.TextTimeBetweenSongPosAndStart.Text = "";
      this.TextTimeBetweenSongPosAndStart.TextAlign = HorizontalAlignment.Right;
      this.ToolTip1.SetToolTip(this.TextTimeBetweenSongPosAndStart, "Remote device needs a little time between when we tell it where to position the " +
              "song, and when it is ready to play.");

      this.FrameFps.Controls.Add(this.OptionFps_0);
      this.FrameFps.Controls.Add(this.OptionFps_1);
      this.FrameFps.Controls.Add(this.OptionFps_2);
      this.FrameFps.Location = new System.Drawing.Point(24, 73);
      this.FrameFps.Name = "FrameFps";
      this.FrameFps.Size = new System.Drawing.Size(219, 41);
      this.FrameFps.TabIndex = 8;
      this.FrameFps.Text = "";

      this.OptionFps_0.Location = new System.Drawing.Point(8, 16);
      this.OptionFps_0.Name = "OptionFps_0";
      this.OptionFps_0.Size = new System.Drawing.Size(53, 17);
      this.OptionFps_0.TabIndex = 11;
      this.OptionFps_0.Text = "24 fps";

      this.OptionFps_1.Location = new System.Drawing.Point(81, 16);
      this.OptionFps_1.Name = "OptionFps_1";
      this.OptionFps_1.Size = new System.Drawing.Size(53, 17);
      this.OptionFps_1.TabIndex = 10;
      this.OptionFps_1.Text = "25 fps";

      this.OptionFps_2.Location = new System.Drawing.Point(162, 16);
      this.OptionFps_2.Name = "OptionFps_2";
      this.OptionFps_2.Size = new System.Drawing.Size(53, 17);
      this.OptionFps_2.TabIndex = 9;
      this.OptionFps_2.Text = "30 fps";

      this.OptionMasterMode_MidiBeatClock.Location = new System.Drawing.Point(8, 35);
      this.OptionMasterMode_MidiBeatClock.Name = "OptionMasterMode_MidiBeatClock";
      this.OptionMasterMode_MidiBeatClock.Size = new System.Drawing.Size(187, 17);
      this.OptionMasterMode_MidiBeatClock.TabIndex = 7;
      this.OptionMasterMode_MidiBeatClock.Text = "Sync using MIDI Beat Clock";
      this.ToolTip1.SetToolTip(this.OptionMasterMode_MidiBeatClock, "Send our clock using Sync (F8) MIDI events");
      this.OptionMasterMode_MidiBeatClock.Click += new System.EventHandler(this.OptionMasterMode_Click);

      this.OptionMasterMode_MtcSmpte.Location = new System.Drawing.Point(8, 57);
      this.OptionMasterMode_MtcSmpte.Name = "OptionMasterMode_MtcSmpte";
      this.OptionMasterMode_MtcSmpte.Size = new System.Drawing.Size(238, 17);
      this.OptionMasterMode_MtcSmpte.TabIndex = 6;
      this.OptionMasterMode_MtcSmpte.Text = "Sync using MIDI Time Code (MTC SMPTE)";
      this.ToolTip1.SetToolTip(this.OptionMasterMode_MtcSmpte, "Send our clock using SMPTE (F1) MIDI events");
      this.OptionMasterMode_MtcSmpte.Click += new System.EventHandler(this.OptionMasterMode_Click);

      this.Label2.Location = new System.Drawing.Point(8, 11);
      this.Label2.Name = "Label2";
      this.Label2.Size = new System.Drawing.Size(357, 25);
      this.Label2.TabIndex = 12;
      this.Label2.Text = "Time to give remote devices to get ready to play/record (1000 = 1 sec.):";

      this.OptionMode_Master.Location = new System.Drawing.Point(8, 187);
      this.OptionMode_Master.Name = "OptionMode_Master";
      this.OptionMode_Master.Size = new System.Drawing.Size(503, 33);
      this.OptionMode_Master.TabIndex = 3;
      this.OptionMode_Master.Text = "Let Anvil Studio control the Start, Stop and tempo of all other MIDI devices.";
      this.OptionMode_Master.Click += new System.EventHandler(this.OptionMode_Click);

      this.OptionMode_Slave.Location = new System.Drawing.Point(8, 32);
      this.OptionMode_Slave.Name = "OptionMode_Slave";
      this.OptionMode_Slave.Size = new System.Drawing.Size(470, 17);
      this.OptionMode_Slave.TabIndex = 2;
      this.OptionMode_Slave.Text = "Let another MIDI device control Anvil Studio's Start, Stop, and \"clock\" (tempo)";
      this.OptionMode_Slave.Click += new System.EventHandler(this.OptionMode_Click);

      this.OptionMode_NoSync.Location = new System.Drawing.Point(8, 8);
      this.OptionMode_NoSync.Name = "OptionMode_NoSync";
      this.OptionMode_NoSync.Size = new System.Drawing.Size(381, 17);
      this.OptionMode_NoSync.TabIndex = 1;
      this.OptionMode_NoSync.Text = "Anvil Studio's tempo (playing speed) is independent of other MIDI devices.";
      this.OptionMode_NoSync.Click += new System.EventHandler(this.OptionMode_Click);

      this.LabelHint.Location = new System.Drawing.Point(8, 345);
      this.LabelHint.Name = "LabelHint";
      this.LabelHint.Size = new System.Drawing.Size(400, 25);
      this.LabelHint.TabIndex = 12;
      this.LabelHint.Text = "To keep your tracks in sync, select the menu View / Latency.";

      this.CmdOK.Location = new System.Drawing.Point(413, 345);
      this.CmdOK.Name = "CmdOK";
      this.CmdOK.Size = new System.Drawing.Size(74, 25);
      this.CmdOK.TabIndex = 0;
      this.CmdOK.Text = "OK";
      this.CmdOK.Click += new System.EventHandler(this.CmdOK_Click);

		  this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(this.OptionMode_NoSync);
      this.Controls.Add(this.OptionMode_Slave);
      this.Controls.Add(this.FrameSlave);
      this.Controls.Add(this.OptionMode_Master);
      this.Controls.Add(this.FrameMaster);
      this.Controls.Add(this.LabelHint);
      this.Controls.Add(this.CmdOK);
      this.Name = "DlgSync";
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.ShowInTaskbar = false;
      this.MinimizeBox = false;
      this.MaximizeBox = false;
      this.ControlBox = true;
      this.Text = "MIDI Synchronization properties";
      this.ClientSize = new System.Drawing.Size(493, 376);
      this.StartPosition = FormStartPosition.Manual;
      this.FrameSlave.ResumeLayout(false);
      this.FrameFps.ResumeLayout(false);
      this.FrameMaster.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion


    public void ShowDlg()
    {
      // A tap-sync slave mode is replaced by mode 0 before anything reads the mask.
      if (SyncMode.IsSlaveTapSync())
      {  
	      // MIDI Tap was replaced by TapTempo
	      SyncMode.SetMode(0);      // go back to "ignore my clock"
	    }

      // Saved so CmdOK_Click can tell whether the master state changed and the port flags need
      // refreshing.
      m_modePrev = SyncMode.Get();

	    m_msecTimeCodeOffset = 0;
      UpdateCtrls();		// init controls based on current sync options

      LabelTimeCodeOffset.Text = "Enter time offset in " + SeqMgr.TimeUnitsNameCur(false);

      // The stored global offset in milliseconds is shown in the current time units.
      TextTimeCodeOffset.Text = SeqMgr.FormatTimeOfMsec1(((AsNative.IMidi)g.Midi).MsecSlaveTimeCodeOffset, true);
	    TextTimeBetweenSongPosAndStart.Text = System.Convert.ToString(RecPlay.g_msecSmpteMWait);

      // The port list is filled only when empty, so a reopened instance keeps its earlier items.
      if (ComboSlavePort.Items.Count <= 0)  
        SynthMgr.FillMidiPortInList(ComboSlavePort, 4);

      UiCtrl.SetListIndexOfItemData(ComboSlavePort, SynthMgr.GetMidiInSyncMaster());
      m_iFps = ((AsNative.IHostSound)g.HSnd).ClockGetParam(AsNative.HD_CLOCK.HDCP_FPS);
      // A frame rate other than 24 or 25 selects the 30 fps option, which matches the default that
      // CmdOK_Click writes back.
      if (m_iFps == 24)
  	    OptionFps_0.Checked = true;
      else if (m_iFps == 25)
  	    OptionFps_1.Checked = true;
	    else
	      OptionFps_2.Checked = true;

      // Blocks until CmdOK_Click or the close box ends the dialog.
      this.ShowDialog();
    }  

    /// <summary>
    /// The slave clock-source options, indexed 0 to 2 in the same order as their Tag values, so
    /// index i matches clock bits (i+1)*16.
    /// </summary>
    RadioButton[] m_rgOptionSlaveSync;
    /// <summary>
    /// Set while UpdateCtrls writes control states, so that a nested call returns at once.
    /// </summary>
    bool        m_fIgnoreEvents;
    int         m_modePrev;
    int         m_iFps;
    int         m_msecTimeCodeOffset;

    public DlgSync()
    {
      //
      // Required for Win Form
      //
	    bool fOk = false;
      try
      {
        InitializeComponent();
        AfterConstructed();
        fOk = true;
      }
      finally
      {
        // If InitializeComponent or AfterConstructed throws, the partly built form is disposed
        // before the exception propagates.
        if (!fOk)
          base.Dispose(true);
      }
    }

    protected override void Dispose(bool disposing) 
    {
      try
      {
        if (disposing)
          acpu();		// go to old C++-style cleanup
          
      }
      finally
      {
        //
        // Dispose the Win Form
        //
        base.Dispose(disposing);
      }
    }

    void AfterConstructed() 
    {
      LocalizeGen.LocalizeForm(this);

      m_rgOptionSlaveSync = new RadioButton[3];
      m_rgOptionSlaveSync[0] = OptionSlaveSync_Auto;
      m_rgOptionSlaveSync[1] = OptionSlaveSync_MidiBeatClock;
      m_rgOptionSlaveSync[2] = OptionSlaveSync_MtcSmpte;
    }

    private void CmdOK_Click(object sender, System.EventArgs e)
    {
	    if (SyncMode.IsSlave())
      {
		    // An offset that does not parse (-1) moves focus to the box and leaves the dialog
		    // open, with nothing saved.
		    if (SeqMgr.ParseTime(TextTimeCodeOffset.Text, 2, true, true) == -1) 
        {
          UiCtrl.SetCtrlFocus(TextTimeCodeOffset);
		      return;
        }
		    // With neither start/stop (bit 128) nor a clock source (bits in 112) enabled, the
		    // whole mask is set to 0.
		    if (!SyncMode.RespondToSlaveStartStop() && (SyncMode.Get() & 112) == 0)
		      SyncMode.Set(0); // turn off all extra sync stuff since tempo & start/stop isn't enabled
	    }

	    if (SyncMode.IsSlave())
      {
        int msecTimeCodeOffset;
        msecTimeCodeOffset = SeqMgr.ParseTime(TextTimeCodeOffset.Text, 2, true, true);
		    m_msecTimeCodeOffset = msecTimeCodeOffset;
		    if (msecTimeCodeOffset != -1)
        {
		      ((AsNative.IMidi)g.Midi).MsecSlaveTimeCodeOffset = msecTimeCodeOffset;	// save global
        }

		      // The master port is taken from the item data of the selected combo entry.
		      SynthMgr.SetMidiInSyncMaster(UiCtrl.ItemDataOfSelectedIndex(ComboSlavePort));
	    }


	    if (SyncMode.IsMaster())
      {
        int cmsec;
        // ValidNumber is given the range 0 to 2000, and any negative result is stored as 0.
        cmsec = (int)UiPrompt.ValidNumber(TextTimeBetweenSongPosAndStart.Text, 0, 2000);
        if (cmsec < 0)
          cmsec = 0;
        RecPlay.UpdateSmpteMWait(cmsec);
 
        if (SyncMode.IsMasterSmpte())
        {
          // 30 fps is the default, and OptionFps_0 gives 24 and OptionFps_1 gives 25. The chosen
          // rate goes both to the clock and to the registry.
          m_iFps = 30;
          if (OptionFps_0.Checked)
  	        m_iFps = 24;

          if (OptionFps_1.Checked)
  	        m_iFps = 25;

          ((AsNative.IHostSound)g.HSnd).ClockSetParam(AsNative.HD_CLOCK.HDCP_FPS, m_iFps);
          RegUtilAs.SetRegSettingLong(SyncMode.SZ_SyncFps, m_iFps);
        }
	    }

	    SyncMode.UpdateIfChanged();
	    // Only a change in whether the low four bits equal 2 triggers a port refresh. For example,
	    // going from 0 to 2 refreshes, while going from 2 to 258 (adding MTC) does not.
	    if (((SyncMode.Get() & 15) == 2 ? 1 : 0) != ((m_modePrev & 15) == 2 ? 1 : 0))
	      SynthMgr.UpdatePortFlags();

	    Close();
    }

    private void OptionSlaveSync_Click(object sender, System.EventArgs e)
    {
      int mode;
      mode = SyncMode.Get() & ~112;
      RadioButton opt = (RadioButton)sender;
      // Tags 0, 1 and 2 become clock bits 16, 32 and 48. For example, MTC has Tag 2, which gives
      // (2+1)*16 = 48, and all bits outside 112 are kept.
      SyncMode.Set((System.Convert.ToInt32(opt.Tag) + 1) * 16 | mode);
      UpdateCtrls();
    }

    private void OptionMasterMode_Click(object sender, System.EventArgs e)
    {
      int mode;
      // Because & binds before |, bits 1, 4, 8 and 256 are cleared and then 2 is set. MTC then
      // adds 256, so a mask of 0 becomes 258.
      mode = SyncMode.Get() & ~269 | 2;
      if (sender == OptionMasterMode_MtcSmpte)
	      mode |= 256;
      SyncMode.Set(mode);

      if (mode == 256 && !RegUtilAs.TestRegBit(62)) 
      {
        if (DlgMsg.ShowDlgMsg(""
          + "In this mode, this computer can control the position of external MIDI devices\r\n"
          + "even when the song is not playing, but only if\r\n"
          + "View / Options / MIDI / 'Close MIDI Out when not in use' is not checked.\r\n"
          + "Do you want to change that now?", 128) == DialogResult.Yes)
        {
          RegUtilAs.SetRegBit(62);
        }
	    }

 	    UpdateCtrls();
    }

    private void OptionMode_Click(object sender, System.EventArgs e)
    {
      // Slave yields 1, master yields 2, and no-sync yields 0.
      int mode = 0;
      if (sender == OptionMode_Slave)
        mode = 1;
      if (sender == OptionMode_Master)
        mode |= 2;
      SyncMode.SetMode(mode);
      UpdateCtrls();
    }

    private void CheckSlaveClock_Click(object sender, System.EventArgs e)
    {
      int mode;
	    int i;
	    int opt = 0;
      // The last checked option wins. If none is checked, opt stays 0 (auto-detect).
      for (i = 0; i <= 2; ++i)
      {
		    if (m_rgOptionSlaveSync[i].Checked)
			    opt = i;
      }
	    mode = SyncMode.Get() & ~112;

      if (UiCtrl.TestCheckBox(CheckSlaveClock))
      {
		    m_rgOptionSlaveSync[opt].Checked = true;
  		  // For example, opt 1 gives 32 (MIDI Beat Clock). An unchecked box leaves the clock bits
  		  // cleared.
  		  mode |= opt * 16 + 16;
      }
	    SyncMode.Set(mode);
	    UpdateCtrls();
    }

    private void CheckSlaveStartStop_Click(object sender, System.EventArgs e)
    {
      int mode;
      // Bit 128 follows the start/stop checkbox, and every other bit is kept.
      mode = SyncMode.Get() & ~128;
      if (UiCtrl.TestCheckBox(CheckSlaveStartStop))
        mode |= 128;
      SyncMode.Set(mode);
      UpdateCtrls();
    }

    private void CheckSlaveRecTempo_Click(object sender, System.EventArgs e)
    {
      // Ties registry bit 198 to the checkbox; UpdateCtrls reads the same bit back.
      PageMgr.SetRegBitByCheckbox(198, CheckSlaveRecTempo, true);
    }

    void UpdateCtrls()
    {
      if (m_fIgnoreEvents)
        return;

      // Master mode needs an external MIDI Out port. Without one, a warning is shown and the mode
      // falls back to 0.
      if (SyncMode.IsMaster())
      {
        if (SynthMgr.PortFirstExtMidi() == -1)
        {
          ErrMgr.MsgWarning0("This only makes sense if you have an external synthesizer connected to your sound card.\r\n"
            +"Try selecting the menu View / Synthesizers and assigning a synthesizer to an external MIDI Out port.");
          SyncMode.SetMode(0);
        }
      }

      // Slave mode likewise needs an enabled MIDI In port. The sync button is refreshed because
      // the mode may just have changed.
      if (SyncMode.IsSlave() && !SynthMgr.MidiInEnabled())
      {
        DlgMsg.ShowDlgMsg("You need to enable a MIDI In port to use this mode.", 0);
        SyncMode.SetMode(0);
        g.Core.UpdateSyncBtn();	    // could have changed slave mode
      }

      // From here on, control writes happen with the guard set, and the guard is cleared at the
      // end.
      m_fIgnoreEvents = true;

      if (SyncMode.IsNoSync())
      {
        OptionMode_NoSync.Checked = true;
        FrameSlave.Visible = false;
        FrameMaster.Visible = false;
      }
      else if (SyncMode.IsSlave())
      {
        OptionMode_Slave.Checked = true;
        FrameSlave.Visible = true;
        FrameMaster.Visible = false;

        UiCtrl.SetCheckBox(CheckSlaveStartStop, SyncMode.RespondToSlaveStartStop());

        bool fClockSel = false;
        // Clock bits 16, 32 and 48 select options 0, 1 and 2. Any other nonzero value selects
        // option 0.
        if ((SyncMode.Get() & 112) != 0)
        {
          fClockSel = true;
          int size = 0;
          if ((SyncMode.Get() & 112) == 32)
            size = 1;
          else if ((SyncMode.Get() & 112) == 48)
            size = 2;
          m_rgOptionSlaveSync[size].Checked = true;
          UiCtrl.SetCheckBox(CheckSlaveClock, true);
        }
        else
        {
          UiCtrl.SetCheckBox(CheckSlaveClock, false);
        }

        int i;
        // Source options are enabled only while a clock source is set.
        for (i = 0; i <= 2; ++i)	
          m_rgOptionSlaveSync[i].Enabled = fClockSel;

        // Recording tempo is offered only with MIDI Beat Clock (32). For example, 48 disables and
        // unchecks the box, whatever bit 198 holds.
        if ((SyncMode.Get() & 112) != 32)
          fClockSel = false;
        UiCtrl.SetCheckBox(CheckSlaveRecTempo, RegUtilAs.TestRegBit(198) && fClockSel);
        CheckSlaveRecTempo.Enabled = fClockSel;
      }
      else
      {	// master
        OptionMode_Master.Checked = true;
        FrameSlave.Visible = false;
        FrameMaster.Visible = true;

        // The frame-rate group is shown only in MTC master mode.
        if (SyncMode.IsMasterSmpte())
        {
          OptionMasterMode_MtcSmpte.Checked = true;
          FrameFps.Visible = true;
        }
        else
        {
          OptionMasterMode_MidiBeatClock.Checked = true;
          FrameFps.Visible = false;
        }
      }
      m_fIgnoreEvents = false;
    }
  }
}
