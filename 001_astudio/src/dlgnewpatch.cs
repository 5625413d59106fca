/*
 * Modal dialog that asks for a synthesizer program number, a patch name and an instrument family
 * for a new patch. The constructor builds the controls, localizes them, fills the family list
 * through SynthMgr and centers the form in the MDI frame. ShowDlg runs the dialog modally.
 * OK_Click closes it only once all three inputs pass validation, while Cancel_Click sets m_fCancel
 * so that ShowDlg leaves the caller's ref arguments untouched and returns false.
 */
namespace astudio {
    using AsBase;
    using AsNative;
    using Microsoft.VisualC;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public class DlgNewPatch : Form {
        private int m_iFamily;
        private int m_iProg;
        private string m_name;
        private bool m_fCancel;
        private Container components;
        private ComboBox FamilyAttr;
        private Label Label3;
        private Label Label2;
        private Label Label1;
        private TextBox PatchName;
        private Button OK;
        private Button Cancel;
        private TextBox ProgNum;

        /// <summary>
        /// If InitializeComponent or AfterConstructed throws, fConstructed stays false and the
        /// finally block disposes the half-built form before the exception propagates.
        /// </summary>
        public DlgNewPatch() {
            bool fConstructed = false;
            try {
                this.InitializeComponent();
                this.AfterConstructed();
                fConstructed = true;
            }
            finally {
                if (fConstructed == false) {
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
            SynthMgr.FillFamilyList1(this.FamilyAttr, true);
            MDI.CenterWindowInMDI(this);
        }

        private void Cancel_Click(object sender, EventArgs e) {
            this.m_fCancel = true;
            base.Close();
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
            this.Cancel = new Button();
            this.OK = new Button();
            this.PatchName = new TextBox();
            this.ProgNum = new TextBox();
            this.FamilyAttr = new ComboBox();
            this.Label3 = new Label();
            this.Label2 = new Label();
            this.Label1 = new Label();
            base.SuspendLayout();
            this.Cancel.Name = "Cancel";
            this.Cancel.TabIndex = 7;
            this.Cancel.Text = "Cancel";
            this.Cancel.Location = new Point(0xe3, 0x71);
            this.Cancel.Size = new Size(0x42, 0x19);
            this.Cancel.Click += new EventHandler(this.Cancel_Click);
            this.OK.Name = "OK";
            this.OK.TabIndex = 6;
            this.OK.Text = "OK";
            this.OK.Location = new Point(0x9a, 0x71);
            this.OK.Size = new Size(0x42, 0x19);
            this.OK.Click += new EventHandler(this.OK_Click);
            this.PatchName.Name = "PatchName";
            this.PatchName.TabIndex = 4;
            this.PatchName.Text = "";
            this.PatchName.Location = new Point(0x9a, 0x31);
            this.PatchName.Size = new Size(0x8b, 0x19);
            this.ProgNum.Name = "ProgNum";
            this.ProgNum.TabIndex = 3;
            this.ProgNum.Text = "";
            this.ProgNum.Location = new Point(0x9a, 0x10);
            this.ProgNum.Size = new Size(0x8b, 0x19);
            this.FamilyAttr.DropDownStyle = ComboBoxStyle.DropDownList;
            this.FamilyAttr.Name = "FamilyAttr";
            this.FamilyAttr.TabIndex = 0;
            this.FamilyAttr.Text = "";
            this.FamilyAttr.Location = new Point(0x9a, 0x51);
            this.FamilyAttr.Size = new Size(0x8b, 0x15);
            this.Label3.Name = "Label3";
            this.Label3.TabIndex = 5;
            this.Label3.Text = "Name for new patch:";
            this.Label3.Location = new Point(40, 0x36);
            this.Label3.Size = new Size(0x6a, 0x11);
            this.Label2.Name = "Label2";
            this.Label2.TabIndex = 2;
            this.Label2.Text = "Program number to copy from synthesizer (1 to 128):";
            this.Label2.Location = new Point(0x10, 0x10);
            this.Label2.Size = new Size(130, 0x19);
            this.Label1.Name = "Label1";
            this.Label1.TabIndex = 1;
            this.Label1.Text = "Instrument Family:";
            this.Label1.Location = new Point(0x39, 0x51);
            this.Label1.Size = new Size(90, 0x19);
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.Cancel);
            base.Controls.Add(this.OK);
            base.Controls.Add(this.PatchName);
            base.Controls.Add(this.ProgNum);
            base.Controls.Add(this.FamilyAttr);
            base.Controls.Add(this.Label3);
            base.Controls.Add(this.Label2);
            base.Controls.Add(this.Label1);
            base.AcceptButton = this.OK;
            base.CancelButton = this.Cancel;
            base.Name = "DlgNewPatch";
            this.Text = "";
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.ShowInTaskbar = false;
            base.MinimizeBox = false;
            base.MaximizeBox = false;
            base.ControlBox = false;
            base.StartPosition = FormStartPosition.Manual;
            base.ClientSize = new Size(0x127, 0x92);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        private void OK_Click(object sender, EventArgs e) {
            // The accepted range is 1 to 128 and the result is cast to int; anything below 1
            // counts as invalid, so focus returns to the program box and the dialog stays open.
            int iProg = (int) UiPrompt.ValidNumber(this.ProgNum.Text, (double) 1.0, (double) 128.0);
            this.m_iProg = iProg;
            if (iProg < 1) {
                UiCtrl.SetCtrlFocus(this.ProgNum);
            }
            else {
                string strName = this.PatchName.Text;
                this.m_name = strName;
                // Fields are checked in the order program, name, family. The first failure focuses
                // its control and stops, so each OK press reports at most one bad field.
                if (string.IsNullOrEmpty(strName)) {
                    UiCtrl.SetCtrlFocus(this.PatchName);
                    PageMgr.ErrSound();
                }
                else {
                    int iFamily = this.FamilyAttr.SelectedIndex;
                    this.m_iFamily = iFamily;
                    // SelectedIndex is -1 when no family is chosen, and that case is rejected
                    // here.
                    if (iFamily < 0) {
                        UiCtrl.SetCtrlFocus(this.FamilyAttr);
                        PageMgr.ErrSound();
                    }
                    else {
                        base.Close();
                    }
                }
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool ShowDlg(ref string name, ref int iProg, ref int iFamily) {
            // Reset so that a reused dialog does not report an earlier cancel.
            this.m_fCancel = false;
            base.ShowDialog();
            // The values come from the fields set by OK_Click and are copied only when the dialog
            // was not cancelled.
            if (this.m_fCancel == false) {
                name = m_name;
                iProg = m_iProg;
                iFamily = m_iFamily;
            }
            return !m_fCancel;
        }
    }
}
