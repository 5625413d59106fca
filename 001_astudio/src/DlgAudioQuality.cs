/*
 * A modal dialog where the user picks the audio sample rate, playback bits per sample and stereo,
 * the playback device, and the bits per sample for new tracks. The choices go back to the caller
 * through ref parameters. ShowDlg copies the caller's values into working fields, falling back to
 * Wvm settings for zeros, fills the combo boxes, and shows and stacks only the frames whose flag
 * bits are set. It then runs the form modally. Every combo change passes through ValidateControls,
 * which either resets an unsupported selection or updates the working fields and re-encodes the
 * PCM format bytes. After OK, ShowDlg returns the values and, when FLAG_UpdateWvmAndReg is set,
 * applies them to Wvm and the registry.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using AsBase;
using AsNative;

namespace astudio
{
    public class DlgAudioQuality : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button CmdOK;
        private System.Windows.Forms.Button Cancel;
        private System.Windows.Forms.ToolTip ToolTip1;
        private UiFrame1 FrameOut;
        private System.Windows.Forms.CheckBox StereoCheck;
        
        
        private System.Windows.Forms.ComboBox ComboBitsPerSampleOut;
        
        private System.Windows.Forms.Label LabelStereo;
        private System.Windows.Forms.Label LabelBitsPerSample;
        private UiFrame1 FrameNewTracks;
        private System.Windows.Forms.ComboBox ComboBitsPerSampleIn;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox AudioPortOut;
        private UiFrame1 FrameAudioDevOut;
        private UiFrame1 FrameSampleRate;
        private System.Windows.Forms.ComboBox ComboSampleRate;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Set by Cancel_Click, or after OK when Wvm.ChangeSampleRate fails; ShowDlg returns its
        /// negation.
        /// </summary>
        private bool m_fCancel;
        /// <summary>
        /// True while code changes selections itself (setup in ShowDlg, resets in
        /// ValidateControls), so the SelectedIndexChanged handlers do not re-enter validation.
        /// </summary>
        private bool m_fIgnoreEvents;
        /// <summary>
        /// PCM format bytes encoded from the three desired fields below; rebuilt whenever one of
        /// them changes during validation.
        /// </summary>
        private byte[] m_rgbWfxFormat;
        /// <summary>
        /// Working copies of the caller's values, edited by ValidateControls and copied back to the
        /// ref parameters only after OK.
        /// </summary>
        private int m_cBitsPerSampleDesired;
        private int m_cSamplesPerSecondDesired;
        private int m_cChannelsDesired;
    
        /// <summary>
        /// Bits for the flags argument of ShowDlg, combined with OR; this one shows no frame but
        /// makes OK apply the result to Wvm and the registry.
        /// </summary>
        public static int FLAG_UpdateWvmAndReg  = 0x0020;
        public static int FLAG_ShowNewTrackProps= 0x0010;    // ...bits per sample
        public static int FLAG_ShowDevOut       = 0x0008;    // ...device for audio playback
        public static int FLAG_ShowStereoOut    = 0x0004;    // ...channels output (stereo)
        public static int FLAG_ShowOut          = 0x0002;    // ...bits per sample
        public static int FLAG_ShowSampleRate   = 0x0001; 
        /// <summary>
        /// Copy of the flags so the event handlers can test which frames are active.
        /// </summary>
        private int m_flags;

        /// <summary>
        /// If InitializeComponent or localization throws, base.Dispose releases the partly built
        /// form before the exception propagates.
        /// </summary>
        public DlgAudioQuality()
        {
            bool fSuccess = false;
            try
            {
                InitializeComponent();
                AfterConstructed();
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess)
                {
                    // The component creation generated exception.
                    // Clean up it's, and our resources.
                    base.Dispose(true);
                }
            }
        }
        
        /// <summary>
        /// The container owns ToolTip1, which was created with it, so disposing it releases the
        /// tooltip.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough()]private void DisposeComponents()
        {
            IContainer objIContainer;

            objIContainer = this.components;
            if ((object)objIContainer != null)
                objIContainer.Dispose();
        }

        [System.Diagnostics.DebuggerStepThrough()]private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.CmdOK = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.StereoCheck = new System.Windows.Forms.CheckBox();
            this.ComboBitsPerSampleOut = new System.Windows.Forms.ComboBox();
            this.ComboBitsPerSampleIn = new System.Windows.Forms.ComboBox();
            this.AudioPortOut = new System.Windows.Forms.ComboBox();
            this.FrameOut = new UiFrame1();
            this.LabelStereo = new System.Windows.Forms.Label();
            this.LabelBitsPerSample = new System.Windows.Forms.Label();
            this.FrameNewTracks = new UiFrame1();
            this.label2 = new System.Windows.Forms.Label();
            this.FrameAudioDevOut = new UiFrame1();
            this.FrameSampleRate = new UiFrame1();
            this.ComboSampleRate = new System.Windows.Forms.ComboBox();
            this.FrameOut.SuspendLayout();
            this.FrameNewTracks.SuspendLayout();
            this.FrameAudioDevOut.SuspendLayout();
            this.FrameSampleRate.SuspendLayout();
            this.SuspendLayout();
            // 
            // CmdOK
            // 
            this.CmdOK.Location = new System.Drawing.Point(71, 248);
            this.CmdOK.Name = "CmdOK";
            this.CmdOK.Size = new System.Drawing.Size(84, 25);
            this.CmdOK.TabIndex = 7;
            this.CmdOK.Text = "OK";
            this.CmdOK.Click += new System.EventHandler(this.CmdOK_Click);
            // 
            // Cancel
            // 
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Location = new System.Drawing.Point(161, 248);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(84, 25);
            this.Cancel.TabIndex = 8;
            this.Cancel.Text = "Cancel";
            this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // StereoCheck
            // 
            this.StereoCheck.Location = new System.Drawing.Point(87, 43);
            this.StereoCheck.Name = "StereoCheck";
            this.StereoCheck.Size = new System.Drawing.Size(25, 17);
            this.StereoCheck.TabIndex = 9;
            this.ToolTip1.SetToolTip(this.StereoCheck, "Allows stereo audio output even though mono tracks were recorded.  Adjust each tr" +
        "ack\'s Pan to control stereo effect.");
            // 
            // ComboBitsPerSampleOut
            // 
            this.ComboBitsPerSampleOut.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBitsPerSampleOut.Location = new System.Drawing.Point(87, 16);
            this.ComboBitsPerSampleOut.Name = "ComboBitsPerSampleOut";
            this.ComboBitsPerSampleOut.Size = new System.Drawing.Size(134, 21);
            this.ComboBitsPerSampleOut.TabIndex = 7;
            this.ToolTip1.SetToolTip(this.ComboBitsPerSampleOut, "Bits per audio sample for Audio Output, and new audio tracks");
            this.ComboBitsPerSampleOut.SelectedIndexChanged += new System.EventHandler(this.ComboBitsPerSampleOut_SelectedIndexChanged);
            // 
            // ComboBitsPerSampleIn
            // 
            this.ComboBitsPerSampleIn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBitsPerSampleIn.Location = new System.Drawing.Point(87, 16);
            this.ComboBitsPerSampleIn.Name = "ComboBitsPerSampleIn";
            this.ComboBitsPerSampleIn.Size = new System.Drawing.Size(134, 21);
            this.ComboBitsPerSampleIn.TabIndex = 7;
            this.ToolTip1.SetToolTip(this.ComboBitsPerSampleIn, "Bits per audio sample for Audio Output, and new audio tracks");
            this.ComboBitsPerSampleIn.SelectedIndexChanged += new System.EventHandler(this.ComboBitsPerSampleIn_SelectedIndexChanged);
            // 
            // AudioPortOut
            // 
            this.AudioPortOut.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.AudioPortOut.Location = new System.Drawing.Point(6, 16);
            this.AudioPortOut.Name = "AudioPortOut";
            this.AudioPortOut.Size = new System.Drawing.Size(215, 21);
            this.AudioPortOut.TabIndex = 0;
            this.ToolTip1.SetToolTip(this.AudioPortOut, "Device used for playing Audio");
            this.AudioPortOut.SelectedIndexChanged += new System.EventHandler(this.AudioPortOut_SelectedIndexChanged);
            // 
            // FrameOut
            // 
            this.FrameOut.Controls.Add(this.StereoCheck);
            this.FrameOut.Controls.Add(this.ComboBitsPerSampleOut);
            this.FrameOut.Controls.Add(this.LabelStereo);
            this.FrameOut.Controls.Add(this.LabelBitsPerSample);
            this.FrameOut.Location = new System.Drawing.Point(12, 63);
            this.FrameOut.Name = "FrameOut";
            this.FrameOut.Size = new System.Drawing.Size(233, 72);
            this.FrameOut.TabIndex = 9;
            this.FrameOut.TabStop = false;
            this.FrameOut.Text = "Playback";
            // 
            // LabelStereo
            // 
            this.LabelStereo.Location = new System.Drawing.Point(28, 42);
            this.LabelStereo.Name = "LabelStereo";
            this.LabelStereo.Size = new System.Drawing.Size(59, 16);
            this.LabelStereo.TabIndex = 8;
            this.LabelStereo.Text = "Stereo";
            this.LabelStereo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LabelBitsPerSample
            // 
            this.LabelBitsPerSample.Location = new System.Drawing.Point(3, 16);
            this.LabelBitsPerSample.Name = "LabelBitsPerSample";
            this.LabelBitsPerSample.Size = new System.Drawing.Size(84, 19);
            this.LabelBitsPerSample.TabIndex = 6;
            this.LabelBitsPerSample.Text = "Bits per sample";
            this.LabelBitsPerSample.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // FrameNewTracks
            // 
            this.FrameNewTracks.Controls.Add(this.ComboBitsPerSampleIn);
            this.FrameNewTracks.Controls.Add(this.label2);
            this.FrameNewTracks.Location = new System.Drawing.Point(12, 192);
            this.FrameNewTracks.Name = "FrameNewTracks";
            this.FrameNewTracks.Size = new System.Drawing.Size(233, 50);
            this.FrameNewTracks.TabIndex = 10;
            this.FrameNewTracks.TabStop = false;
            this.FrameNewTracks.Text = "Create new audio tracks with";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(3, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(84, 19);
            this.label2.TabIndex = 6;
            this.label2.Text = "Bits per sample";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // FrameAudioDevOut
            // 
            this.FrameAudioDevOut.Controls.Add(this.AudioPortOut);
            this.FrameAudioDevOut.Location = new System.Drawing.Point(12, 141);
            this.FrameAudioDevOut.Name = "FrameAudioDevOut";
            this.FrameAudioDevOut.Size = new System.Drawing.Size(233, 45);
            this.FrameAudioDevOut.TabIndex = 11;
            this.FrameAudioDevOut.TabStop = false;
            this.FrameAudioDevOut.Text = "Playback Device for Audio tracks";
            // 
            // FrameSampleRate
            // 
            this.FrameSampleRate.Controls.Add(this.ComboSampleRate);
            this.FrameSampleRate.Location = new System.Drawing.Point(12, 12);
            this.FrameSampleRate.Name = "FrameSampleRate";
            this.FrameSampleRate.Size = new System.Drawing.Size(233, 45);
            this.FrameSampleRate.TabIndex = 12;
            this.FrameSampleRate.TabStop = false;
            this.FrameSampleRate.Text = "Sample rate in kHz";
            // 
            // ComboSampleRate
            // 
            this.ComboSampleRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboSampleRate.Location = new System.Drawing.Point(87, 18);
            this.ComboSampleRate.Name = "ComboSampleRate";
            this.ComboSampleRate.Size = new System.Drawing.Size(134, 21);
            this.ComboSampleRate.TabIndex = 4;
            this.ToolTip1.SetToolTip(this.ComboSampleRate, "Audio sample rate in 1000-Samples-per-second (kHz) for Audio Input and Output devi" +
        "ces");
            this.ComboSampleRate.SelectedIndexChanged += new System.EventHandler(this.ComboSampleRate_SelectedIndexChanged);
            // 
            // DlgAudioQuality
            // 
            this.AcceptButton = this.CmdOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.ClientSize = new System.Drawing.Size(256, 288);
            this.ControlBox = false;
            this.Controls.Add(this.FrameSampleRate);
            this.Controls.Add(this.FrameAudioDevOut);
            this.Controls.Add(this.FrameNewTracks);
            this.Controls.Add(this.FrameOut);
            this.Controls.Add(this.CmdOK);
            this.Controls.Add(this.Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgAudioQuality";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Audio Quality";
            this.FrameOut.ResumeLayout(false);
            this.FrameNewTracks.ResumeLayout(false);
            this.FrameAudioDevOut.ResumeLayout(false);
            this.FrameSampleRate.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        
        /// <summary>
        /// Opens the native format picker of the temporary wave slot, owned by the MDI window,
        /// seeded with the caller's format bytes. A return of 0 means a format was chosen: its
        /// nSize bytes are copied from the returned handle into rgbWfxFormat, logged with friendly
        /// name and hex, and the temporary wave is unloaded. Any other code leaves the array as it
        /// was and is returned unchanged.
        /// </summary>
        public static int ShowNonPcmFormatsDialog(ref byte[] rgbWfxFormat)
        {
            int retVal = 0;
            byte[] rgb;
            int nSize;
            IntPtr handle = AsBase.InteropUtil.HandleOfRgb(rgbWfxFormat);
        
            Wave theWave = Wvm.g_rgWave[Wvm.g_iwaveTmp0];
            IntPtr hgf = (IntPtr) ((iWave)theWave).DialogSelectWfxFormat(
                g.MDI.Handle.ToInt32(), (int) handle, out nSize, out retVal);
            // The input handle is freed before the result is checked, so it is released on both
            // outcomes.
            AsBase.InteropUtil.FreeHandleOfRgb(handle);
            if (retVal == 0)
            {
                rgb = AsBase.InteropUtil.RgbOfHandle(hgf, nSize);
                rgbWfxFormat = rgb;

                LogUtil1.LogEntryCoded(96, retVal,
                    WaveConv.DecodeWfxFormatFriendlyName(rgbWfxFormat), AsBase.StrUtl.HexStrOfRgb(rgb));
                Wvm.WaveUnloadAndReset(theWave);
            }
            return retVal;
        }
        
        
        /// <summary>
        /// Returns true on OK and false on Cancel or on a failed sample-rate change. The ref
        /// parameters are overwritten whenever OK was pressed, even if the rate change then fails.
        /// </summary>
        public bool ShowDlg(int flags, ref int cBitsPerSampleDesired, ref int cSamplesPerSecondDesired,
            ref int cChannelsDesired, ref byte[] rgbWfxFormat)
        {
            int Y;
            Size sz;
            byte fCheck;

            // Clearing and filling the combos fires SelectedIndexChanged; events stay ignored
            // until just before ShowDialog.
            m_fIgnoreEvents = true;
            m_fCancel = false;
            m_flags = (int) flags;
            m_cSamplesPerSecondDesired = cSamplesPerSecondDesired;
            m_cBitsPerSampleDesired = cBitsPerSampleDesired;
            m_cChannelsDesired = cChannelsDesired;
            // Zero for any value means use the current Wvm setting.
            if (cSamplesPerSecondDesired == 0)
                m_cSamplesPerSecondDesired = Wvm.SamplesPerSec();
            if (cBitsPerSampleDesired == 0)
                m_cBitsPerSampleDesired = Wvm.WaveOutBitsPerSample();
            if (cChannelsDesired == 0)
                m_cChannelsDesired = Wvm.WaveOutChannels();
            ComboBitsPerSampleOut.Items.Clear();
            AsBase.UiCtrl.CtrlAddItem(ComboBitsPerSampleOut, "24 (DVD audio)", 24);
            AsBase.UiCtrl.CtrlAddItem(ComboBitsPerSampleOut, "16 (audio CD)", 16);
            AsBase.UiCtrl.CtrlAddItem(ComboBitsPerSampleOut, "8", 8);
            ComboBitsPerSampleIn.Items.Clear();
            AsBase.UiCtrl.CtrlAddItem(ComboBitsPerSampleIn, "24 (DVD audio)", 24);
            AsBase.UiCtrl.CtrlAddItem(ComboBitsPerSampleIn, "16 (audio CD)", 16);
            AsBase.UiCtrl.CtrlAddItem(ComboBitsPerSampleIn, "8", 8);
            ComboSampleRate.Items.Clear();
            AsBase.UiCtrl.CtrlAddItem(ComboSampleRate, "192",192000);
            AsBase.UiCtrl.CtrlAddItem(ComboSampleRate, "176.4", 176400);
            AsBase.UiCtrl.CtrlAddItem(ComboSampleRate, "128", 128000);
            AsBase.UiCtrl.CtrlAddItem(ComboSampleRate, "96 (HD-DVD audio)", 96000);
            AsBase.UiCtrl.CtrlAddItem(ComboSampleRate, "88.2", 88200);
            AsBase.UiCtrl.CtrlAddItem(ComboSampleRate, "64", 64000);
            AsBase.UiCtrl.CtrlAddItem(ComboSampleRate, "48 (DVD)", 48000);
            AsBase.UiCtrl.CtrlAddItem(ComboSampleRate, "44.1 (audio CD)", 44100);
            // The four lowest rates are listed only when FileVer.IsWinVistaOrLater returns false.
            if (!FileVer.IsWinVistaOrLater())
            {
                AsBase.UiCtrl.CtrlAddItem(ComboSampleRate, "22.05", 22050);
                AsBase.UiCtrl.CtrlAddItem(ComboSampleRate, "11.025", 11025);
                AsBase.UiCtrl.CtrlAddItem(ComboSampleRate, "8 (telephone)", 8000);
                AsBase.UiCtrl.CtrlAddItem(ComboSampleRate, "7.2", 7200);
            }

            // A desired rate missing from the list, for example 22050 when the low rates are
            // omitted, falls back to the current Wvm rate so the combo still gets a selection.
            if (AsBase.UiCtrl.IndexOfItemData(ComboSampleRate, m_cSamplesPerSecondDesired) < 0)
                m_cSamplesPerSecondDesired = Wvm.SamplesPerSec();
            AsBase.UiCtrl.SetListIndexOfItemData(ComboSampleRate, m_cSamplesPerSecondDesired);
            AsBase.UiCtrl.SetListIndexOfItemData(ComboBitsPerSampleOut, m_cBitsPerSampleDesired);
            AsBase.UiCtrl.SetListIndexOfItemData(ComboBitsPerSampleIn, Wvm.BitsPerSampleNewTracks());
            // Encoded up front so OK without any change still returns format bytes that match the
            // initial values.
            m_rgbWfxFormat = WaveConv.EncodePcmWfxFormat(m_cChannelsDesired, m_cBitsPerSampleDesired, m_cSamplesPerSecondDesired);

            // Hidden frames take no space: each visible frame is placed at Y, then Y moves to its
            // bottom plus 5. For example, a 45-high rate frame at top 12 puts the next frame at
            // 62.
            Y = FrameSampleRate.Top;
            FrameSampleRate.Visible = false;
            FrameOut.Visible = false;
            FrameAudioDevOut.Visible = false;
            FrameNewTracks.Visible = false;
            if ((flags & FLAG_ShowSampleRate) != 0)
            {
                FrameSampleRate.Top = Y;
                FrameSampleRate.Visible = true;
                Y = FrameSampleRate.Bottom + 5;
            }
            if ((flags & FLAG_ShowOut) != 0)
            {
                // Without the new-track frame, the Playback caption is cleared.
                if ((flags & FLAG_ShowNewTrackProps) == 0)
                {
                    FrameOut.Text = "";
                }
                FrameOut.Top = Y;
                FrameOut.Visible = true;
                if ((flags & FLAG_ShowStereoOut) != 0)
                {
                    LabelStereo.Visible = true;
                    StereoCheck.Visible = true;
                    // The box is checked only when exactly 2 channels are desired.
                    fCheck = (byte) (m_cChannelsDesired == 2 ? 1 : 0);
                    UiCtrl.SetCheckBox(StereoCheck, fCheck != 0);
                }
                else
                {
                    LabelStereo.Visible = false;
                    StereoCheck.Visible = false;
                }
                Y = FrameOut.Bottom + 5;
            }
            if ((flags & FLAG_ShowDevOut) != 0)
            {
                // The device list is filled only when its frame is shown.
                Wvm.FillWavePortOutCombo(AudioPortOut, 0);
                FrameAudioDevOut.Top = Y;
                FrameAudioDevOut.Visible = true;
                Y = FrameAudioDevOut.Bottom + 5;
            }
            if ((flags & FLAG_ShowNewTrackProps) != 0)
            {
                FrameNewTracks.Top = Y;
                FrameNewTracks.Visible = true;
                Y = FrameNewTracks.Bottom + 5;
            }
            // The buttons sit 10 scaled units below the last visible frame, and the client height
            // is cut to 5 units below them.
            CmdOK.Top = MDI.ScaleY(10) + Y;
            Cancel.Top = CmdOK.Top;
            sz = ClientSize;
            ClientSize = new Size(sz.Width, CmdOK.Bottom + MDI.ScaleY(5));

            m_fIgnoreEvents = false;
            ShowDialog();
            if (!m_fCancel)
            {
                // Playback is stopped before the new values are handed back or applied.
                RecPlay.StopButton();
                // whether updating global state or not, retun desired values
                cBitsPerSampleDesired = (int) m_cBitsPerSampleDesired;
                cChannelsDesired = (int) m_cChannelsDesired;
                cSamplesPerSecondDesired = (int) m_cSamplesPerSecondDesired;
                rgbWfxFormat = m_rgbWfxFormat;

                if ((flags & FLAG_UpdateWvmAndReg) != 0)
                {
                    // A rejected rate marks the dialog cancelled, and the remaining global updates
                    // are skipped.
                    if (!Wvm.ChangeSampleRate((int) cSamplesPerSecondDesired))
                    {
                        m_fCancel = true;
                    }
                    else
                    {
                        Wvm.SetWaveOutBitsPerSample((int) cBitsPerSampleDesired);
                        Wvm.SetWaveOutChannels((int) cChannelsDesired);
                        // With stereo output, TrkUtil.SetTrackFlag is also called with 1, 16 and
                        // true.
                        if (cChannelsDesired == 2)
                        {
                            TrkUtil.SetTrackFlag(1, 16, true);
                        }

                        // Saves the chosen output device name or key and the current format to the
                        // registry.
                        RegUtilAs.SetRegSetting(Wvm.SZ_QltyDev, Wvm.WaveNameOrKeyOut());
                        Wvm.UpdateRegWfxFormat();
                    }
                }
            }
            Close();
            return !m_fCancel;
        }
        

        private void AfterConstructed()
        {
            LocalizeGen.LocalizeForm(this);
        }

        /// <summary>
        /// Validates once more so the stereo box, which has no change handler, is read before
        /// closing. The device and new-track bits are applied to Wvm here, whether or not
        /// FLAG_UpdateWvmAndReg is set.
        /// </summary>
        private void CmdOK_Click(object sender, System.EventArgs e)
        {
            ValidateControls();
            if ((m_flags & FLAG_ShowDevOut) != 0)
            {
                Wvm.SetWaveDevIdOut(UiCtrl.ItemDataOfSelectedIndex(AudioPortOut), true, true);
            }
            if ((m_flags & FLAG_ShowNewTrackProps) != 0)
            {
                Wvm.SetBitsPerSampleNewTracks(UiCtrl.ItemDataOfSelectedIndex(ComboBitsPerSampleIn));
            }
            Close();
        }
        /// <summary>
        /// Esc also lands here, because this button is the form's CancelButton.
        /// </summary>
        private void Cancel_Click(object sender, System.EventArgs e)
        {
            m_fCancel = true;
            Close();
        }

        /// <summary>
        /// Each selection handler logs the click, then revalidates the whole dialog.
        /// </summary>
        private void ComboSampleRate_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            LogUtil1.LogControlClick(ComboSampleRate);
            ValidateControls();
        }

        private void ComboBitsPerSampleOut_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            LogUtil1.LogControlClick(ComboBitsPerSampleOut);
            ValidateControls();
        }

        private void ComboBitsPerSampleIn_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            LogUtil1.LogControlClick(ComboBitsPerSampleIn);
            ValidateControls();
        }

        private void AudioPortOut_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            LogUtil1.LogControlClick(AudioPortOut);
            ValidateControls();
        }

        /// <summary>
        /// Order matters. An output device that cannot be opened (when any device exists) aborts at
        /// once and leaves every working value as it was. Next, a new sample rate is checked and
        /// undone if unsupported. Then bits above 16 are forced back to 16 when
        /// AddinMgr.RequiresMaudio24BitTracks is true. Each early return skips the re-encode at the
        /// end of this pass.
        /// </summary>
        private void ValidateControls()
        {
            if (!m_fIgnoreEvents)
            {
                int iDevOut;
                int cSamplesPerSecondDesired;
                bool cktranDifferent = false;
                int cBitsPerSampleDesired;
                int cChannelsDesired;

                if ((m_flags & FLAG_ShowDevOut) != 0)
                {
                    iDevOut = UiCtrl.ItemDataOfSelectedIndex(AudioPortOut);
                    if (Wvm.WaveOutDeviceCount() > 0)
                    {
                        if (Wvm.ErrIfCantOpenWaveOut(iDevOut))
                            return;       // leave old preset

                    }
                }
                if ((m_flags & FLAG_ShowSampleRate) != 0)
                {
                    cSamplesPerSecondDesired = UiCtrl.ItemDataOfSelectedIndex(ComboSampleRate);
                    if (m_cSamplesPerSecondDesired != cSamplesPerSecondDesired)
                    {
                        if (!Wvm.CanChangeSampleRate(cSamplesPerSecondDesired))
                        {
                            // Called only for its error report; the selection is then restored
                            // without re-triggering validation.
                            Wvm.ChangeSampleRate(cSamplesPerSecondDesired); // show error
                                                                            // put back original
                            m_fIgnoreEvents = true;
                            UiCtrl.SetListIndexOfItemData(ComboSampleRate, m_cSamplesPerSecondDesired);
                            m_fIgnoreEvents = false;
                            return;
                        }
                        m_cSamplesPerSecondDesired = cSamplesPerSecondDesired;
                        cktranDifferent = true;
                    }
                }
                if ((m_flags & FLAG_ShowOut) != 0)
                {
                    cBitsPerSampleDesired = UiCtrl.ItemDataOfSelectedIndex(ComboBitsPerSampleOut);
                    // The reset to 16 fires no validation, so the stereo and new-track checks wait
                    // for the next change or OK.
                    if (cBitsPerSampleDesired > 16 && AddinMgr.RequiresMaudio24BitTracks())
                    {
                        m_fIgnoreEvents = true;
                        UiCtrl.SetListIndexOfItemData(ComboBitsPerSampleOut, 16);
                        m_fIgnoreEvents = false;
                        return;
                    }
                    if (m_cBitsPerSampleDesired != cBitsPerSampleDesired)
                    {
                        m_cBitsPerSampleDesired = cBitsPerSampleDesired;
                        cktranDifferent = true;
                    }
                    if ((m_flags & FLAG_ShowStereoOut) != 0)
                    {
                        cChannelsDesired = UiCtrl.TestCheckBox(StereoCheck) ? 2 : 1;
                        if (m_cChannelsDesired != cChannelsDesired)
                        {
                            m_cChannelsDesired = cChannelsDesired;
                            cktranDifferent = true;
                        }
                    }
                }

                if ((m_flags & FLAG_ShowNewTrackProps) != 0)
                {
                    if (UiCtrl.ItemDataOfSelectedIndex(ComboBitsPerSampleIn) > 16 && AddinMgr.RequiresMaudio24BitTracks())
                    {
                        m_fIgnoreEvents = true;
                        UiCtrl.SetListIndexOfItemData(ComboBitsPerSampleIn, 16);
                        m_fIgnoreEvents = false;
                        return;
                    }
                }

                // Example: choosing 48000 with 16 bits and stereo checked encodes
                // EncodePcmWfxFormat(2, 16, 48000).
                if (cktranDifferent)
                {
                    m_rgbWfxFormat = WaveConv.EncodePcmWfxFormat(m_cChannelsDesired, m_cBitsPerSampleDesired,
                        m_cSamplesPerSecondDesired);
                }
            }
        }

        /// <summary>
        /// When disposing, the components container is released first, and base disposal still runs
        /// if that throws; the finalizer path only calls base.Dispose(false).
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeComponents();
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
    }
}
