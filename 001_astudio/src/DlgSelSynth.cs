/*
 * Shows a modal list of synthesizer names, each tagged with the file line number where its section
 * starts, and reports which line the user picked. Callers add entries with AddSynth, call ShowDlg,
 * then read GetSelectedSynth. A single entry is chosen without showing the form, an empty list
 * counts as cancelled, and Cancel makes GetSelectedSynth return -1.
 */
#pragma warning disable 1591
using System;
using System.Drawing;
using System.Windows.Forms;

using AsBase;

namespace astudio
{
    public class DlgSelSynth : Form
    {
        public ListBox SynthList;
        Button Cancel;
        Button OK;
        private Label Label1;
        /// <summary>
        /// Set by ShowDlg so that the next AddSynth starts a fresh list instead of appending to the
        /// entries already shown.
        /// </summary>
        bool m_fClearNextAdd;
        /// <summary>
        /// Set by the Cancel button, or by ShowDlg when the list is empty; OK and double-click
        /// leave it false.
        /// </summary>
        bool m_fCancel;

        private System.ComponentModel.Container components;

        public DlgSelSynth()
        {
            bool dispose = false;
            try
            {
                InitializeComponent();
                dispose = true;
            }
            finally
            {
                // Runs only when InitializeComponent threw, so the partly built form is released
                // before the exception propagates.
                if (!dispose)
                    base.Dispose(true);
            }
        }

        void DisposeComponents()
        {
            if (components != null)
                components.Dispose();
        }

        /**
		* Required method for Designer support - do not modify
		* the contents of this method with the code editor.
		*/
        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(astudio.DlgSelSynth));
            Cancel = new Button();
            OK = new Button();
            SynthList = new ListBox();
            Label1 = new Label();
            SuspendLayout();

            Point point1 = new Point(299, 178);
            Cancel.Location = point1;
            Cancel.Name = "Cancel";
            Size size1 = new Size(74, 24);
            Cancel.Size = size1;
            Cancel.TabIndex = 3;
			Cancel.Text = "Cancel";
            Cancel.Click += new System.EventHandler(Cancel_Click);

			Point point2 = new Point(218, 178);
            OK.Location = point2;
            OK.Name = "OK";
            Size size2 = new Size(74, 24);
            OK.Size = size2;
            OK.TabIndex = 2;
			OK.Text = "OK";
            OK.Click += new System.EventHandler(OK_Click);

			Point point3 = new Point(0, 49);
            SynthList.Location = point3;
            SynthList.Name = "SynthList";
            Size size3 = new Size(373, 122);
            SynthList.Size = size3;
            SynthList.TabIndex = 0;
            Color fore = SystemColors.Window;
            SynthList.BackColor = fore;
            fore = SystemColors.WindowText;
            SynthList.ForeColor = fore;
            SynthList.DoubleClick += new System.EventHandler(SynthList_DoubleClick);

			Point point = new Point(4, 8);
            Label1.Location = point;
            Label1.Name = "Label1";
            Size size = new Size(373, 33);
            Label1.Size = size;
            Label1.TabIndex = 1;
			Label1.Text = "This instrument definition file contains definitions for several synthesizers.  Please select one you want from the list below, and then click the Ok button.";

            Size size4 = new Size(5, 13);
            AutoScaleBaseSize = size4;
            Controls.Add(Cancel);
            Controls.Add(OK);
            Controls.Add(SynthList);
            Controls.Add(Label1);
            AcceptButton = OK;
            CancelButton = Cancel;
            Name = "DlgSelSynth";
            ShowInTaskbar = false;
            MinimizeBox = true;
			MaximizeBox = true;
			ControlBox = false;
			StartPosition = FormStartPosition.Manual;
			Text = "Select synthesizer definition to be imported";
            Size size5 = new Size(374, 205);
            ClientSize = size5;
            ResumeLayout(false);
            PerformLayout();
        }

        public void AddSynth(string strName, int iLine)
        {
            if (m_fClearNextAdd == true)
            {
                m_fClearNextAdd = false;
                SynthList.Items.Clear();
            }
            UiCtrl.CtrlAddItem(SynthList, strName, iLine);
        }

        public int GetSelectedSynth()
        {
            int lineNum;

            if (m_fCancel)
                lineNum = -1;
            else
                lineNum = UiCtrl.ItemDataOfSelectedIndex(SynthList);
            return lineNum;
        }

        public bool ShowDlg()
        {
            if (SynthList.Items.Count == 0)
            {
                m_fCancel = true;
            }
            else
            {
                m_fCancel = false;
                // Preselects the first entry, so a one-item list, which is never shown, still
                // yields that item's line number.
                SynthList.SelectedIndex = 0;
                if (SynthList.Items.Count > 1)
                {
                    MDI.SetTopLeftWithinMDI(this, 5, 5);
                    ShowDialog();
                }
            }
            m_fClearNextAdd = true;
            return !m_fCancel;
        }

        void Cancel_Click(object sender, EventArgs e)
        {
            m_fCancel = true;
            Close();
        }

        void OK_Click(object sender, EventArgs e)
        {
            Close();
        }

        void SynthList_DoubleClick(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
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
#pragma warning restore 1591
