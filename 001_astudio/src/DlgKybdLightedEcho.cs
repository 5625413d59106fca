/*
 * A fixed modal dialog for choosing the MIDI output port and channel that echo to an external
 * keyboard with lighted keys. ShowDlg fills both lists, preselects the settings held by SynthMgr
 * and shows the form modally. OK_Click writes the selection back through SynthMgr and closes.
 */
namespace astudio
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class DlgKybdLightedEcho : Form
    {
        private Label Label1;
        private Label Label2;
        private Label Label3;
        private Button OK;
        private ComboBox MidiPortOut;
        private ComboBox ComboMidiChan;
        private Container components = null;

        /// <summary>
        /// Set while ShowDlg fills and preselects the lists, so OK_Click writes no settings during
        /// that time.
        /// </summary>
        private bool m_fIgnoreEvents;

        /// <summary>
        /// If InitializeComponent or AfterConstructed throws, the finally block disposes the partly
        /// built form before the exception propagates.
        /// </summary>
        public DlgKybdLightedEcho()
        {
            bool fConstructed = false;
            try {
                this.InitializeComponent();
                this.AfterConstructed();
                fConstructed = true;
            } finally {
                if (!fConstructed) {
                    base.Dispose(true);
                }
            }
        }

        private void DisposeComponents() {
            Container container = this.components;
            if (!(container == null)) {
                container.Dispose();
            }
        }

        private void InitializeComponent() {
            this.ComboMidiChan = new ComboBox();
            this.MidiPortOut = new ComboBox();
            this.OK = new Button();
            this.Label3 = new Label();
            this.Label2 = new Label();
            this.Label1 = new Label();
            this.SuspendLayout();
            this.ComboMidiChan.Name = "ComboMidiChan";
            this.ComboMidiChan.TabIndex = 3;
            this.ComboMidiChan.Location = new System.Drawing.Point(138, 132);
            this.ComboMidiChan.Size = new System.Drawing.Size(82, 21);
            this.ComboMidiChan.Text = "";
            this.ComboMidiChan.DropDownStyle = ComboBoxStyle.DropDownList;
            this.MidiPortOut.Name = "MidiPortOut";
            this.MidiPortOut.TabIndex = 2;
            this.MidiPortOut.Location = new System.Drawing.Point(138, 105);
            this.MidiPortOut.Size = new System.Drawing.Size(163, 21);
            this.MidiPortOut.Text = "";
            this.OK.Name = "OK";
            this.OK.TabIndex = 0;
            this.OK.Location = new System.Drawing.Point(218, 162);
            this.OK.Size = new System.Drawing.Size(82, 25);
            this.OK.Text = "OK";
            this.OK.Click += this.OK_Click;
            this.Label3.Name = "Label3";
            this.Label3.TabIndex = 5;
            this.Label3.Location = new System.Drawing.Point(24, 132);
            this.Label3.Size = new System.Drawing.Size(106, 17);
            this.Label3.Text = "MIDI Channel:";
            this.Label3.TextAlign = ContentAlignment.TopRight;
            this.Label2.Name = "Label2";
            this.Label2.TabIndex = 4;
            this.Label2.Location = new System.Drawing.Point(40, 105);
            this.Label2.Size = new System.Drawing.Size(90, 25);
            this.Label2.Text = "MIID Out Port:";
            this.Label2.TextAlign = ContentAlignment.TopRight;
            this.Label1.Name = "Label1";
            this.Label1.TabIndex = 1;
            this.Label1.Location = new System.Drawing.Point(8, 8);
            this.Label1.Size = new System.Drawing.Size(292, 82);
            this.Label1.Text = "If you have an external MIDI keyboard with lighted keys, Anvil Studio can cause its lights to turn on and off.  This is particularly useful with Anvil Studio\'s optional Copy-Me accessory.";
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.ComboMidiChan);
            this.Controls.Add(this.MidiPortOut);
            this.Controls.Add(this.OK);
            this.Controls.Add(this.Label3);
            this.Controls.Add(this.Label2);
            this.Controls.Add(this.Label1);
            this.Name = "DlgKybdLightedEcho";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ShowInTaskbar = false;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ControlBox = false;
            this.Text = "Assign Lighted Keyboard";
            this.ClientSize = new System.Drawing.Size(304, 194);
            this.StartPosition = FormStartPosition.Manual;
            this.Label1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void AfterConstructed() {
            LocalizeGen.LocalizeForm(this);
        }

        /// <summary>
        /// Channel list index 0 is the none entry and indices 1 to 16 are channels 1 to 16, so a
        /// stored channel c selects index c + 1: stored -1 selects none, and stored 0 selects "1".
        /// A negative stored port leaves the port list on device index 0.
        /// </summary>
        public void ShowDlg() {
            this.m_fIgnoreEvents = true;
            SynthMgr.FillMidiPortOutList(this.MidiPortOut, 5);
            AsBase.UiCtrl.CtrlAddItem(this.ComboMidiChan, PageMgr.g_szNone);
            int i = 1;
            do {
                AsBase.UiCtrl.CtrlAddItem(this.ComboMidiChan, System.Convert.ToString(i));
                i++;
            } while (!(i > 16));
            int iPort;
            int iDevice = 0;
            iPort = SynthMgr.GetLightedKybdEchoMidiOutPort();
            if (iPort >= 0) {
                iDevice = SynthMgr.PortDevice(iPort);
            }
            AsBase.UiCtrl.SetCtrlListIndex(this.MidiPortOut, iDevice);
            AsBase.UiCtrl.SetCtrlListIndex(this.ComboMidiChan, SynthMgr.GetLightedKybdEchoChan() + 1);
            this.m_fIgnoreEvents = false;
            this.ShowDialog();
        }

        /// <summary>
        /// Reverses the ShowDlg mapping with SelectedIndex - 1: picking "1" (index 1) stores 0, and
        /// picking none stores -1. With no port selected, the port setting is left as it was.
        /// </summary>
        private void OK_Click(object sender, EventArgs e) {
            if (!this.m_fIgnoreEvents) {
                if (this.MidiPortOut.SelectedIndex >= 0) {
                    string szPort = this.MidiPortOut.Items[this.MidiPortOut.SelectedIndex].ToString();
                    SynthMgr.SetEchoMidiOutPort(ref szPort);
                }
                SynthMgr.SetEchoChan(this.ComboMidiChan.SelectedIndex - 1);
            }
            this.Close();
        }

        protected override void Dispose(bool b) {
            if (b) {
                try {
                    this.DisposeComponents();
                } finally {
                    base.Dispose(true);
                }
            } else {
                base.Dispose(false);
            }
        }
    }
}
