/*
 * Shows a modeless reverb window with two sliders, Intensity and Time. Saved properties are
 * decoded into the sliders when the window opens. Dragging sets the matching live effect
 * parameter, and releasing a slider encodes both values into property bytes that are loaded into
 * the effect. A one-time warning appears when intensity is set high.
 */
namespace astudio
{
    #region Using directives

    using AsNative;

    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;

    #endregion

    public class DlgReverb : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TrackBar SliderEchoTime;
        private System.Windows.Forms.TrackBar SliderEchoRepeatCount;
        private System.Windows.Forms.Label IntensityLabel;
        private System.Windows.Forms.Label TimeLabel;
        private System.Windows.Forms.ToolTip ToolTip1;
        private System.ComponentModel.IContainer components;

        private CEffHolder m_eff;
        private byte[] m_rgbPropsLastSaved;
        /// <summary>
        /// Wet, dry and delay values filled by decoding the saved properties in ShowModelessDialog.
        /// </summary>
        private sbyte m_iWet;
        private sbyte m_iDry;
        private int m_iDelay;

        public DlgReverb()
        {
            bool fSuccess = false;

            try
            {
                // Required for MDI parent window
                Owner = (Form) g.MDI;

                InitializeComponent();
                AfterConstructed();
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess)
                    base.Dispose(true);
            }
        }

        private void DisposeComponents() {
            System.ComponentModel.IContainer container = components;
            if (null != container)
                container.Dispose();
        }

        // Clean up any resources being used.
        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.SliderEchoTime = new System.Windows.Forms.TrackBar();
            this.SliderEchoRepeatCount = new System.Windows.Forms.TrackBar();
            this.IntensityLabel = new System.Windows.Forms.Label();
            this.TimeLabel = new System.Windows.Forms.Label();
            this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // SliderEchoRepeatCount
            // 
            this.SliderEchoRepeatCount.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.SliderEchoRepeatCount.TickFrequency = 4;
            this.SliderEchoRepeatCount.TickStyle = System.Windows.Forms.TickStyle.BottomRight;
            this.SliderEchoRepeatCount.Location = new System.Drawing.Point(57, 10);
            this.SliderEchoRepeatCount.Maximum = 90;
            this.SliderEchoRepeatCount.Minimum = 0;
            this.SliderEchoRepeatCount.Name = "SliderEchoRepeatCount";
            this.SliderEchoRepeatCount.Size = new System.Drawing.Size(300, 45);
            this.SliderEchoRepeatCount.TabIndex = 0;
            this.ToolTip1.SetToolTip(this.SliderEchoRepeatCount, "Controls the number of times sounds are echoed");
            this.SliderEchoRepeatCount.Value = 0;
            this.SliderEchoRepeatCount.Scroll += new System.EventHandler(this.Slider_Scroll);
            this.SliderEchoRepeatCount.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Slider_MouseUp);
            // 
            // SliderEchoTime
            // 
            this.SliderEchoTime.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.SliderEchoTime.TickFrequency = 4;
            this.SliderEchoTime.TickStyle = System.Windows.Forms.TickStyle.BottomRight;
            this.SliderEchoTime.Location = new System.Drawing.Point(57, 60);
            this.SliderEchoTime.Maximum = 100;
            this.SliderEchoTime.Minimum = 0;
            this.SliderEchoTime.Name = "SliderEchoTime";
            this.SliderEchoTime.Size = new System.Drawing.Size(300, 45);
            this.SliderEchoTime.TabIndex = 1;
            this.ToolTip1.SetToolTip(this.SliderEchoTime, "Controls the delay frequency (room size)");
            this.SliderEchoTime.Value = 0;
            this.SliderEchoTime.Scroll += new System.EventHandler(this.Slider_Scroll);
            this.SliderEchoTime.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Slider_MouseUp);
            // 
            // IntensityLabel
            // 
            this.IntensityLabel.Location = new System.Drawing.Point(8, 10);
            this.IntensityLabel.Name = "IntensityLabel";
            this.IntensityLabel.Size = new System.Drawing.Size(58, 17);
            this.IntensityLabel.TabIndex = 6;
            this.IntensityLabel.Text = "Intensity";
            this.ToolTip1.SetToolTip(this.IntensityLabel, "Controls the number of times this track is echoed");
            // 
            // TimeLabel
            // 
            this.TimeLabel.Location = new System.Drawing.Point(8, 60);
            this.TimeLabel.Name = "TimeLabel";
            this.TimeLabel.Size = new System.Drawing.Size(50, 17);
            this.TimeLabel.TabIndex = 5;
            this.TimeLabel.Text = "Time";
            this.ToolTip1.SetToolTip(this.TimeLabel, "Controls the duration of this track\'s echo");
            // 
            // DlgReverb
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Khaki;
            this.ClientSize = new System.Drawing.Size(370, 100);
            this.Controls.Add(this.SliderEchoTime);
            this.Controls.Add(this.SliderEchoRepeatCount);
            this.Controls.Add(this.IntensityLabel);
            this.Controls.Add(this.TimeLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgReverb";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        protected override void OnFormClosed(System.Windows.Forms.FormClosedEventArgs e) {
            DXUtil.NotifyPropertyWindowClosed(this);
            base.OnFormClosed(e);
        }

        public void ShowModelessDialog(CEffHolder eff, byte[] rgbProps, System.Drawing.Point ptTopLeftDefault) {
            // The window is shown only when the saved bytes decode. Intensity becomes the wet
            // share in percent: wet 30 and dry 70 give 3000/100 = 30. With wet plus dry at zero
            // the slider keeps its value.
            if (DXUtil.EffReverbDecodeProps(rgbProps, ref m_iWet, ref m_iDry, ref m_iDelay)) {
                SliderEchoTime.Value = m_iDelay;
                {
                    int iWetPlusDry = m_iWet + m_iDry;
                    if (iWetPlusDry > 0)
                        SliderEchoRepeatCount.Value = m_iWet * 100 / iWetPlusDry;
                }
                MDI.SetTopLeft(this, ptTopLeftDefault);
                m_eff = eff;
                Show();
            }
        }

        private void AfterConstructed() {
            LocalizeGen.LocalizeForm(this);
        }

        // Maps 0-100 to -1..1
        private float ScaleValue(int iVal) {
            return iVal *0.02f - 1.0f;
        }

        /// <summary>
        /// Live preview: the Intensity slider drives the wet/dry mix parameter and any other slider
        /// drives reverb time. The stored properties are not changed until the mouse is released.
        /// </summary>
        private void Slider_Scroll(object sender, System.EventArgs e) {
            System.Windows.Forms.TrackBar slider = (System.Windows.Forms.TrackBar) sender;
            IPARAM_Reverb iparm;
            iparm = slider == SliderEchoRepeatCount ? IPARAM_Reverb.WETDRY_MIX : IPARAM_Reverb.REVERBTIME;
            m_eff.iEff().SetParam((int)iparm, ScaleValue(slider.Value));
        }

        private void Slider_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
            // Warns only on releasing the Intensity slider above 45, unless the user earlier chose
            // not to be shown it again, which sets the registry bit.
            if ((System.Windows.Forms.TrackBar)sender == this.SliderEchoRepeatCount
             && !RegUtilAs.TestRegBit(RMEK.NO_REVERB_INTENSITY_WARNING)
             && this.SliderEchoRepeatCount.Value > 45) {
                DlgMsg ddlg = new DlgMsg(DlgMsg.ICON_I);
                ddlg.AddLine("If you hear distortion when playing your song, either" + "\r\n"
                     + "reduce the reverb's Intensity control, or" + "\r\n"
                     + "reduce the Mix Volume control on the Mixer screen.");
                ddlg.ShowFormCentered();
                if (ddlg.DontShowAgainPressed())
                    RegUtilAs.SetRegBit(RMEK.NO_REVERB_INTENSITY_WARNING);
            }
            UpdateDevice();
        }

        /// <summary>
        /// Encodes both slider values into a 7-byte buffer, keeps it as the last saved buffer and
        /// loads it into the effect. The sequence and the effect are marked modified only when no
        /// error message was shown.
        /// </summary>
        private void UpdateDevice() {
            byte[] rgb = new byte[7];
            DXUtil.EffReverbEncodeProps1(rgb, this.SliderEchoRepeatCount.Value, this.SliderEchoTime.Value);
            if (m_rgbPropsLastSaved != rgb) {
                m_rgbPropsLastSaved = rgb;
                if (!ErrMgr.MsgIfHresult(m_eff.LoadProps(rgb))) {
                    SeqMgr.SetSeqModified();
                    m_eff.SetNativeModified();
                }
            }
        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool b) {
            if (b) {
                try {
                    DisposeComponents();
                }
                finally {
                    base.Dispose(b);
                }
            }
            else
                base.Dispose(b);
        }
    }
}
