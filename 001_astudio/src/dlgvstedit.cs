/*
 * Modal editor for the programs and parameters of an effect reached through IVstEffect. ShowDlg
 * reads the program and parameter counts, fills ComboProgram with program names and List1 with
 * named parameters, then shows the form only if at least one parameter was listed. Selecting a
 * parameter calls List1_Click, which shows its text in LabelStatus and its value on SliderAnv.
 * Moving the slider writes the value back and re-reads it, and choosing a program switches the
 * effect's program. m_pvst is set only for the duration of ShowDlg.
 */
namespace astudio {
    using AsBase;
    using AsNative;
    using asUiCtrls;
    using Microsoft.VisualC;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public class DlgVstEdit : Form {
        private Container components;
        private IVstEffect m_pvst;
        private int m_cPrograms;
        private int m_cParameters;
        private bool m_fIgnoreEvents;
        private ComboBox ComboProgram;
        private ComboBox List1;
        private Button CmdOK;
        private Slider SliderAnv;
        private Label LabelStatus;
        private Label LabelProgram;

        public DlgVstEdit() {
            bool flag = false;
            try {
                this.InitializeComponent();
                this.AfterConstructed();
                flag = true;
            }
            finally {
                if (flag == false) {
                    base.Dispose(true);
                }
            }
        }

        private void DisposeComponents() {
            Container container = this.components;
            if (container != null) {
                container.Dispose();
            }
        }

        private void AfterConstructed() {
            LocalizeGen.LocalizeForm(this);
        }

        private void CmdOK_Click(object sender, EventArgs e) {
            base.Close();
        }

        /// <summary>
        /// m_fIgnoreEvents is true while ShowDlg fills this combo, so setting its initial selection
        /// does not send a program change to the effect.
        /// </summary>
        private void ComboProgram_SelectedIndexChanged(object sender, EventArgs e) {
            if (!this.m_fIgnoreEvents) {
                this.m_pvst.SetFilterInfoInt(40, 0, this.ComboProgram.SelectedIndex);
                // Refreshes the selected parameter's text and slider from the effect after the
                // program switch.
                this.List1_Click();
            }
        }

        protected override void Dispose(bool b) {
            if (b) {
                try {
                    this.DisposeComponents();
                }
                finally {
                    base.Dispose(true);
                }
            }
            else {
                base.Dispose(b);
            }
        }

        private void InitializeComponent() {
            this.ComboProgram = new ComboBox();
            this.CmdOK = new Button();
            this.SliderAnv = new Slider();
            this.List1 = new ComboBox();
            this.LabelStatus = new Label();
            this.LabelProgram = new Label();
            base.SuspendLayout();
            this.ComboProgram.TabIndex = 5;
            this.ComboProgram.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ComboProgram.Location = new Point(0x39, 5);
            this.ComboProgram.Size = new Size(0x9b, 0x15);
            this.ComboProgram.Text = "";
            this.ComboProgram.SelectedIndexChanged += new EventHandler(this.ComboProgram_SelectedIndexChanged);
            this.CmdOK.TabIndex = 3;
            this.CmdOK.Text = "OK";
            this.CmdOK.Location = new Point(0xda, 170);
            this.CmdOK.Size = new Size(0x42, 0x19);
            this.CmdOK.Click += new EventHandler(this.CmdOK_Click);
            this.SliderAnv.TabIndex = 1;
            this.SliderAnv.Location = new Point(0xf3, 0x20);
            this.SliderAnv.Size = new Size(0x11, 0x7a);
            this.SliderAnv.Scroll += new ScrollEventHandler(this.SliderAnv_Scroll);
            this.List1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.List1.TabIndex = 0;
            this.List1.Location = new Point(8, 0x20);
            this.List1.Size = new Size(0xcb, 0x7a);
            this.List1.SelectedIndexChanged += new EventHandler(this.List1_SelectedIndexChanged);
            this.LabelStatus.TabIndex = 2;
            this.LabelStatus.Text = "";
            this.LabelStatus.Location = new Point(8, 170);
            this.LabelStatus.Size = new Size(0xcb, 0x19);
            this.LabelStatus.BorderStyle = BorderStyle.Fixed3D;
            this.LabelProgram.TabIndex = 4;
            this.LabelProgram.Text = "Program:";
            this.LabelProgram.Location = new Point(8, 8);
            this.LabelProgram.Size = new Size(0x3a, 0x11);
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.ComboProgram);
            base.Controls.Add(this.CmdOK);
            base.Controls.Add(this.SliderAnv);
            base.Controls.Add(this.List1);
            base.Controls.Add(this.LabelStatus);
            base.Controls.Add(this.LabelProgram);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.ShowInTaskbar = false;
            base.MinimizeBox = false;
            base.MaximizeBox = false;
            base.ControlBox = false;
            base.StartPosition = FormStartPosition.Manual;
            this.Text = "";
            base.ClientSize = new Size(0x120, 0xe1);
            this.SliderAnv.ResumeLayout(false);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public void List1_Click() {
            int num = UiCtrl.ItemDataOfSelectedIndex(this.List1);
            // The list item's data, not its position, holds the parameter index, because ShowDlg
            // skips parameters with empty names.
            string message = (DXUtil.VstFilterInfoStr(this.m_pvst, 0x30, num) + " ") + DXUtil.VstFilterInfoStr(this.m_pvst, 0x2f, num);
            this.LabelStatus.Text = message;
            int hr;
            float f = this.m_pvst.FilterInfoR4(0x2d, num, out hr);
            // The effect's float value is scaled by 100 and truncated for the slider, so 0.257
            // becomes 25; SliderAnv_Scroll divides by 100 to convert back.
            UiCtrl.SetCtrlValue(this.SliderAnv, (int) (f * 100f));
        }

        private void List1_SelectedIndexChanged(object sender, EventArgs e) {
            this.List1_Click();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool ShowDlg(IVstEffect pvst, Point ptTopLeft) {
            int num;
            string text = "Set parameters for: " + pvst.Name;
            this.Text = text;
            this.m_pvst = pvst;
            this.m_cPrograms = DXUtil.VstFilterInfoInt(pvst, 6);
            this.m_cParameters = DXUtil.VstFilterInfoInt(pvst, 7);
            DXUtil.LogVst(pvst, true, 1, false);
            // Suppresses ComboProgram_SelectedIndexChanged while the program list is built and its
            // selection is set.
            this.m_fIgnoreEvents = true;
            if (this.m_cPrograms > 0) {
                int iProgCur = DXUtil.VstFilterInfoInt(pvst, 40);
                this.ComboProgram.Items.Clear();
                int iProg = 0;
                int iProgMax = this.m_cPrograms - 1;
                if (iProg <= iProgMax) {
                    // Program names are read by switching the effect to each program in turn,
                    // which is why iProgCur is restored after the loop. With 3 programs and
                    // current program 1, the effect goes to 0, 1 and 2, then back to 1.
                    do {
                        pvst.SetFilterInfoInt(40, 0, iProg);
                        string item = DXUtil.VstProgName(pvst);
                        UiCtrl.CtrlAddItem(this.ComboProgram, item);
                        iProg++;
                    }
                    while (iProg <= iProgMax);
                }
                pvst.SetFilterInfoInt(40, 0, iProgCur);
                this.ComboProgram.SelectedIndex = iProgCur;
            }
            else {
                this.LabelProgram.Visible = false;
                this.ComboProgram.Visible = false;
                // Without programs, List1 moves up into the space of the hidden label and combo
                // while its bottom edge stays put. With Top 32, Height 122 and label top 8, num is
                // 114, the height becomes 146 and the top becomes 8, keeping the bottom at 154.
                num = this.List1.Height - this.LabelProgram.Top;
                this.List1.Height = this.List1.Top + num;
                this.List1.Top = this.LabelProgram.Top;
            }
            this.List1.Items.Clear();
            int iParam = 0;
            int iParamMax = this.m_cParameters - 1;
            if (iParam <= iParamMax) {
                do {
                    string strParam = DXUtil.VstFilterInfoStr(pvst, 0x2e, iParam);
                    // Parameters with empty names are left out, and each added item carries its
                    // parameter index as item data.
                    if (!string.IsNullOrEmpty(strParam)) {
                        UiCtrl.CtrlAddItem(this.List1, strParam, iParam);
                    }
                    iParam++;
                }
                while (iParam <= iParamMax);
            }
            this.m_fIgnoreEvents = false;
            // Selecting the first parameter after the flag is cleared raises
            // List1_SelectedIndexChanged, which fills the status label and slider before the form
            // is shown. With no listed parameters the form is not shown, yet true is still
            // returned.
            if (this.List1.Items.Count > 0) {
                this.List1.SelectedIndex = 0;
                MDI.SetTopLeft(this, ptTopLeft);
                base.ShowDialog();
            }
            this.m_pvst = null;
            return true;
        }

        private void SliderAnv_Scroll(object sender, ScrollEventArgs e) {
            int num;
            // A slider value of 37 becomes 0.37. List1_Click then re-reads the value so that the
            // label and slider show what the effect reports.
            float flValue = this.SliderAnv.Value / 100f;
            num = UiCtrl.ItemDataOfSelectedIndex(this.List1);
            this.m_pvst.SetFilterInfoR4(0x2d, num, flValue);
            this.List1_Click();
        }
    }
}
